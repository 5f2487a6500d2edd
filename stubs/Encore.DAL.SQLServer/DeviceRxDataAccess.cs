// Stands in for the SQL Server data tier (Encore.DAL.SQLServer): loads and saves patients' therapy
// device prescriptions in the in-memory database.
using System;
using System.Linq;
using Encore.DataContainers.Prescription;

namespace Encore.DAL.SQLServer.Prescription
{
    /// <summary>
    /// Data access of device prescriptions. A patient's current prescription is the latest one
    /// stored (highest ID).
    /// </summary>
    public class DeviceRxDataAccess : IDisposable
    {
        /// <summary>The patient's current prescription, or an empty one with ID 0 when there is none.</summary>
        public DeviceRxData LoadByPatientID(int patientID)
        {
            DeviceRxData rx = Database.Current.DeviceRxs.Where(r => r.PatientID == patientID).OrderByDescending(r => r.ID).FirstOrDefault();
            return rx != null ? Database.Copy(rx) : new DeviceRxData { PatientID = patientID };
        }

        /// <summary>Inserts the prescription when its ID is 0 (giving it a new ID), else replaces the stored one with that ID (none: nothing changes, as an UPDATE of no row); returns its ID.</summary>
        public int Save(DeviceRxData rx)
        {
            Database db = Database.Current;
            if (rx.LastUpdateTime == default(DateTime))
            {
                rx.LastUpdateTime = DateTime.Now;
            }
            if (rx.ID == 0)
            {
                rx.ID = db.NextIdentity("DeviceRx");
                db.DeviceRxs.Add(Database.Copy(rx));
            }
            else
            {
                int index = db.DeviceRxs.FindIndex(r => r.ID == rx.ID);
                if (index >= 0)
                {
                    db.DeviceRxs[index] = Database.Copy(rx);
                }
            }
            return rx.ID;
        }

        /// <summary>Nothing to release: the in-memory database holds no connection.</summary>
        public void Dispose()
        {
        }
    }
}
