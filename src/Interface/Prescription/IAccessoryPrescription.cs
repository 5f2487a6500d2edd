using Encore.DataContainers.Prescription;

namespace Encore.BL.Interface.Prescription
{
    /// <summary>
    /// Business object of a accessory prescription: set Data, then Save stores it.
    /// </summary>
    public interface IAccessoryPrescription
    {
        AccessoryPrescriptionData Data { get; set; }

        void Save();
    }
}
