using System.Collections.Generic;
using Encore.DataContainers.Prescription;

namespace Encore.DAL.Interface.Prescription
{
    /// <summary>
    /// Data access of accessory prescriptions.
    /// </summary>
    public interface IAccessoryPrescriptionDataAccess
    {
        /// <summary>The patient's accessory prescriptions in the order they were stored.</summary>
        IList<AccessoryPrescriptionData> LoadByPatientID(int patientID);

        /// <summary>Inserts (ID 0) or updates the prescription; returns its ID.</summary>
        int Save(AccessoryPrescriptionData prescription);
    }
}
