using Encore.DataContainers.Prescription;

namespace Encore.BL.Interface.Prescription
{
    /// <summary>
    /// Business object of a patient's therapy device prescription.
    /// </summary>
    public interface IDeviceRxBO
    {
        DeviceRxData Data { get; set; }

        /// <summary>Fills Data with the patient's current prescription, or an empty one (ID 0).</summary>
        void LoadByPatientID(int patientID);

        /// <summary>
        /// Stores Data. added tells whether a new prescription was inserted (rather than an
        /// existing one updated); deviceChanged whether its device differs from the one the
        /// patient's prescription named before.
        /// </summary>
        void Save(out bool added, out bool deviceChanged);
    }
}
