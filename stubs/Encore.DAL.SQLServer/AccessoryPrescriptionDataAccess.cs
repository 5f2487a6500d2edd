// Stands in for the SQL Server data tier (Encore.DAL.SQLServer): stores and loads patients'
// accessory prescriptions in the in-memory database.
using System;
using System.Collections.Generic;
using System.Linq;
using Encore.DAL.Interface.Prescription;
using Encore.DataContainers.Prescription;

namespace Encore.DAL.SQLServer
{
    /// <summary>Data access of accessory prescriptions.</summary>
    public class AccessoryPrescriptionDataAccess : IAccessoryPrescriptionDataAccess
    {
        public IList<AccessoryPrescriptionData> LoadByPatientID(int patientID)
        {
            return Database.Current.AccessoryPrescriptions.Where(p => p.PatientID == patientID).OrderBy(p => p.ID).Select(Copy).ToList();
        }

        public int Save(AccessoryPrescriptionData prescription)
        {
            List<AccessoryPrescriptionData> table = Database.Current.AccessoryPrescriptions;
            if (prescription.LastUpdateTime == default(DateTime))
            {
                prescription.LastUpdateTime = DateTime.Now;
            }
            if (prescription.ID == 0)
            {
                prescription.ID = Database.Current.NextIdentity("AccessoryPrescription");
                table.Add(Copy(prescription));
            }
            else
            {
                int index = table.FindIndex(p => p.ID == prescription.ID);
                if (index >= 0)
                {
                    table[index] = Copy(prescription);
                }
            }
            return prescription.ID;
        }

        private static AccessoryPrescriptionData Copy(AccessoryPrescriptionData prescription)
        {
            AccessoryPrescriptionData copy = Database.Copy(prescription);
            copy.Equipment = Database.Copy(prescription.Equipment);
            return copy;
        }
    }
}
