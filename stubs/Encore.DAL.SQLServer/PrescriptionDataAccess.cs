// Stands in for the SQL Server data tier (Encore.DAL.SQLServer): prescriptions of every kind in the
// in-memory database (delivery date, lists, mask and humidifier prescriptions) and the queue of
// modem configuration requests.
using System;
using System.Collections.Generic;
using System.Linq;
using Encore.DAL.Interface.Prescription;
using Encore.DAL.SQLServer.Prescription;
using Encore.DataContainers;
using Encore.DataContainers.Prescription;

namespace Encore.DAL.SQLServer
{
    /// <summary>Data access of prescriptions and modem configuration requests.</summary>
    public class PrescriptionDataAccess : IPrescriptionDataAccess
    {
        public DateTime GetRxDeliveryDate(int patientID)
        {
            using (DeviceRxDataAccess rxs = new DeviceRxDataAccess())
            {
                return rxs.LoadByPatientID(patientID).DeliveryDate;
            }
        }

        /// <summary>The patient's device, mask, humidifier and accessory prescriptions of the interaction, by Rx date.</summary>
        public IList<GenericPrescription> GetGenericPrescriptions(int patientID, int interactionID)
        {
            Database db = Database.Current;
            List<GenericPrescription> list = new List<GenericPrescription>();
            foreach (DeviceRxData p in db.DeviceRxs.Where(p => p.PatientID == patientID && p.InteractionID == interactionID))
            {
                list.Add(Generic(p.ID, p.PatientID, p.InteractionID, EquipmentType.Therapy, p.Equipment, p.RxDate));
            }
            foreach (MaskPrescriptionData p in db.MaskPrescriptions.Where(p => p.PatientID == patientID && p.InteractionID == interactionID))
            {
                list.Add(Generic(p.ID, p.PatientID, p.InteractionID, EquipmentType.Mask, p.Equipment, p.RxDate));
            }
            foreach (HumidifierPrescriptionData p in db.HumidifierPrescriptions.Where(p => p.PatientID == patientID && p.InteractionID == interactionID))
            {
                list.Add(Generic(p.ID, p.PatientID, p.InteractionID, EquipmentType.Humidifier, p.Equipment, p.RxDate));
            }
            foreach (AccessoryPrescriptionData p in db.AccessoryPrescriptions.Where(p => p.PatientID == patientID && p.InteractionID == interactionID))
            {
                list.Add(Generic(p.ID, p.PatientID, p.InteractionID, EquipmentType.Accessory, p.Equipment, p.RxDate));
            }
            return list.OrderBy(p => p.RxDate).ToList();
        }

        public int SaveMaskPrescription(MaskPrescriptionData prescription)
        {
            List<MaskPrescriptionData> table = Database.Current.MaskPrescriptions;
            if (prescription.LastUpdateTime == default(DateTime))
            {
                prescription.LastUpdateTime = DateTime.Now;
            }
            MaskPrescriptionData row = Database.Copy(prescription);
            row.Equipment = Database.Copy(prescription.Equipment);
            if (prescription.ID == 0)
            {
                prescription.ID = row.ID = Database.Current.NextIdentity("MaskPrescription");
                table.Add(row);
            }
            else
            {
                int index = table.FindIndex(p => p.ID == prescription.ID);
                if (index >= 0)
                {
                    table[index] = row;
                }
            }
            return prescription.ID;
        }

        public int SaveHumidifierPrescription(HumidifierPrescriptionData prescription)
        {
            List<HumidifierPrescriptionData> table = Database.Current.HumidifierPrescriptions;
            if (prescription.LastUpdateTime == default(DateTime))
            {
                prescription.LastUpdateTime = DateTime.Now;
            }
            HumidifierPrescriptionData row = Database.Copy(prescription);
            row.Equipment = Database.Copy(prescription.Equipment);
            if (prescription.ID == 0)
            {
                prescription.ID = row.ID = Database.Current.NextIdentity("HumidifierPrescription");
                table.Add(row);
            }
            else
            {
                int index = table.FindIndex(p => p.ID == prescription.ID);
                if (index >= 0)
                {
                    table[index] = row;
                }
            }
            return prescription.ID;
        }

        public void QueueModemSendConfigRequest(string serialNumber, int deviceRxID, int configTypeID, int patientID)
        {
            Database.Current.ModemConfigRequests.Add(new ModemConfigRequest
            {
                ID = Database.Current.NextIdentity("ModemConfigRequest"),
                SerialNumber = serialNumber,
                DeviceRxID = deviceRxID,
                ConfigTypeID = configTypeID,
                PatientID = patientID,
                QueuedTime = DateTime.Now
            });
        }

        private static GenericPrescription Generic(int id, int patientID, int interactionID, EquipmentType type, EquipmentData equipment, DateTime rxDate)
        {
            return new GenericPrescription
            {
                PrescriptionID = id,
                PatientID = patientID,
                InteractionID = interactionID,
                EquipmentType = type,
                EquipmentID = equipment != null ? equipment.ID : 0,
                Description = equipment != null ? equipment.Description : null,
                SerialNumber = equipment != null ? equipment.SerialNumber : null,
                RxDate = rxDate
            };
        }
    }
}
