using Encore.BL.Interface.Prescription;
using Encore.DAL.SQLServer.Prescription;
using Encore.DataContainers.Prescription;

namespace Encore.BL.Prescription
{
    /// <summary>
    /// Business object of a patient's therapy device prescription, stored through DeviceRxDataAccess.
    /// </summary>
    public class DeviceRxBO : IDeviceRxBO
    {
        public DeviceRxData Data { get; set; }

        public void LoadByPatientID(int patientID)
        {
            using (DeviceRxDataAccess dataAccess = new DeviceRxDataAccess())
            {
                Data = dataAccess.LoadByPatientID(patientID);
            }
        }

        /// <summary>
        /// Stores Data: a prescription with ID 0 is added, any other replaces the stored one.
        /// added is true when a new prescription was inserted; deviceChanged when the patient's
        /// prescription before the save named another device (equipment or serial number).
        /// </summary>
        public void Save(out bool added, out bool deviceChanged)
        {
            using (DeviceRxDataAccess dataAccess = new DeviceRxDataAccess())
            {
                DeviceRxData before = dataAccess.LoadByPatientID(Data.PatientID);
                added = Data.ID == 0;
                dataAccess.Save(Data);
                deviceChanged = before.ID > 0 && !SameDevice(before, Data);
            }
        }

        private static bool SameDevice(DeviceRxData a, DeviceRxData b)
        {
            if (a.Equipment == null || b.Equipment == null)
            {
                return a.Equipment == b.Equipment;
            }
            return a.Equipment.ID == b.Equipment.ID && a.Equipment.SerialNumber == b.Equipment.SerialNumber;
        }
    }
}
