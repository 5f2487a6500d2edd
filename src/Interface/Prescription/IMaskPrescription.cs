using Encore.DataContainers.Prescription;

namespace Encore.BL.Interface.Prescription
{
    /// <summary>
    /// Business object of a mask prescription: set Data, then Save stores it.
    /// </summary>
    public interface IMaskPrescription
    {
        MaskPrescriptionData Data { get; set; }

        void Save();
    }
}
