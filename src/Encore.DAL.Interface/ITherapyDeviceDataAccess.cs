using System;
using Encore.DataContainers;

namespace Encore.DAL.Interface
{
    /// <summary>
    /// Reads what therapy devices report: their status and the patients' bi-level trials.
    /// </summary>
    public interface ITherapyDeviceDataAccess
    {
        DeviceStatusDataContainer GetDeviceStatusBySerialNumber(string serialNumber);

        DateTime GetBiLevelTrialExpirationByPatient(int patientID);
    }
}
