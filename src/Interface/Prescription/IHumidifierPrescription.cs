using Encore.DataContainers.Prescription;

namespace Encore.BL.Interface.Prescription
{
    /// <summary>
    /// Business object of a humidifier prescription: set Data, then Save stores it.
    /// </summary>
    public interface IHumidifierPrescription
    {
        HumidifierPrescriptionData Data { get; set; }

        void Save();
    }
}
