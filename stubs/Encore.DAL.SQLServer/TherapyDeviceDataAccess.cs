// Stands in for the SQL Server data tier (Encore.DAL.SQLServer): reads the status therapy devices
// reported and the patients' bi-level trials from the in-memory database.
using System;
using System.Linq;
using Encore.DAL.Interface;
using Encore.DataContainers;

namespace Encore.DAL.SQLServer
{
    /// <summary>
    /// Data access of what therapy devices report.
    /// </summary>
    public class TherapyDeviceDataAccess : ITherapyDeviceDataAccess
    {
        /// <summary>A copy of the status the device last reported, or null for an unknown serial number.</summary>
        public DeviceStatusDataContainer GetDeviceStatusBySerialNumber(string serialNumber)
        {
            return Database.Copy(Database.Current.DeviceStatuses.LastOrDefault(s => s.SerialNumber == serialNumber));
        }

        /// <summary>The end date of the patient's bi-level trial, or DateTime.MinValue when it has none.</summary>
        public DateTime GetBiLevelTrialExpirationByPatient(int patientID)
        {
            Database.BiLevelTrialRow trial = Database.Current.BiLevelTrials.FirstOrDefault(t => t.PatientId == patientID);
            return trial == null ? DateTime.MinValue : trial.EndDate;
        }
    }
}
