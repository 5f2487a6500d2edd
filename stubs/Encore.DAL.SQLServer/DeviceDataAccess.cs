// Stands in for the SQL Server data tier (Encore.DAL.SQLServer): the companies' equipment catalogue
// (masks, humidifiers, accessories, any equipment), the device reference lists and what the device
// prescriptions tell about devices, on the in-memory database.
using System;
using System.Collections.Generic;
using System.Linq;
using Encore.DAL.Interface;
using Encore.DataContainers;
using Encore.DataContainers.Prescription;
using Encore.DataContainers.Security;

namespace Encore.DAL.SQLServer
{
    /// <summary>
    /// Data access of equipment and devices. Masks, humidifiers and accessories are rows of the
    /// Equipment table of their type, in the company of the user who added them; removing one
    /// marks it Deleted, which keeps it off every list.
    /// </summary>
    public class DeviceDataAccess : IDeviceDataAccess
    {
        private static Database Db
        {
            get { return Database.Current; }
        }

        public IList<GenericListItem> GetMasks(int patientID)
        {
            return Catalogue(PatientDataAccess.CompanyIdOfPatient(patientID), EquipmentType.Mask);
        }

        public IList<GenericListItem> GetHumidifiers(int patientID)
        {
            return Catalogue(PatientDataAccess.CompanyIdOfPatient(patientID), EquipmentType.Humidifier);
        }

        public IList<GenericListItem> GetOtherAccessories(int patientID)
        {
            return Catalogue(PatientDataAccess.CompanyIdOfPatient(patientID), EquipmentType.Accessory);
        }

        /// <summary>The patients with a device, mask, humidifier or accessory prescription of the equipment.</summary>
        public IList<GenericListItem> GetPatientsAssignedToEquipment(int deviceId)
        {
            IEnumerable<int> patients = Db.DeviceRxs.Where(p => OfEquipment(p.Equipment, deviceId)).Select(p => p.PatientID)
                .Concat(Db.MaskPrescriptions.Where(p => OfEquipment(p.Equipment, deviceId)).Select(p => p.PatientID))
                .Concat(Db.HumidifierPrescriptions.Where(p => OfEquipment(p.Equipment, deviceId)).Select(p => p.PatientID))
                .Concat(Db.AccessoryPrescriptions.Where(p => OfEquipment(p.Equipment, deviceId)).Select(p => p.PatientID));
            return patients.Distinct().OrderBy(id => id).Select(id => new GenericListItem(id, PatientDataAccess.NameOfPatient(id))).ToList();
        }

        public IList<GenericListItem> GetUnitModes()
        {
            return Db.UnitModes.OrderBy(r => r.ID).Select(r => new GenericListItem(r.ID, r.Name)).ToList();
        }

        public IList<GenericListItem> GetTherapyModesByDevice(DeviceType deviceType)
        {
            return Children(Db.TherapyModes, (int)deviceType);
        }

        public IList<GenericListItem> GetDevices(int unitModeId)
        {
            return Children(Db.DeviceModels, unitModeId);
        }

        public IList<GenericListItem> GetDeviceSupportTypesByDeviceID(int deviceId)
        {
            return Children(Db.DeviceSupportTypes, deviceId);
        }

        public List<GenericListItem> GetEquipmentList(string username, EquipmentType eqType)
        {
            return Catalogue(CompanyOfUser(username), eqType);
        }

        /// <summary>Every live piece of equipment of the user's company, of every type.</summary>
        public List<GenericListItem> GetEquipmentList(string username)
        {
            int companyID = CompanyOfUser(username);
            return Db.Equipment.Where(e => e.CompanyID == companyID && !e.Deleted)
                .OrderBy(e => e.EquipmentType).ThenBy(e => e.SortOrder).ThenBy(e => e.Description)
                .Select(e => new GenericListItem(e.ID, e.Description)).ToList();
        }

        public Humidifier GetHumidifier(int humidifierId)
        {
            EquipmentData e = Row(humidifierId, EquipmentType.Humidifier);
            return e == null ? null : new Humidifier { ID = e.ID, Description = e.Description, ExternalId = e.ExternalId, SortOrder = e.SortOrder, Deleted = e.Deleted };
        }

        public int AddHumidifier(Humidifier hum)
        {
            return Insert(EquipmentType.Humidifier, hum.Description, hum.ExternalId, hum.SortOrder, hum.Deleted);
        }

        public void RemoveHumidifier(int humidifierId)
        {
            Remove(humidifierId, EquipmentType.Humidifier);
        }

        public void SetHumidifier(Humidifier hum)
        {
            Set(hum.ID, EquipmentType.Humidifier, hum.Description, hum.ExternalId, hum.SortOrder, hum.Deleted);
        }

        public Mask GetMask(int maskId)
        {
            EquipmentData e = Row(maskId, EquipmentType.Mask);
            return e == null ? null : new Mask { ID = e.ID, Description = e.Description, ExternalId = e.ExternalId, SortOrder = e.SortOrder, Deleted = e.Deleted };
        }

        public int AddMask(Mask mask)
        {
            return Insert(EquipmentType.Mask, mask.Description, mask.ExternalId, mask.SortOrder, mask.Deleted);
        }

        public void RemoveMask(int maskId)
        {
            Remove(maskId, EquipmentType.Mask);
        }

        public void SetMask(Mask mask)
        {
            Set(mask.ID, EquipmentType.Mask, mask.Description, mask.ExternalId, mask.SortOrder, mask.Deleted);
        }

        public Accessory GetAccessory(int accessoryId)
        {
            EquipmentData e = Row(accessoryId, EquipmentType.Accessory);
            return e == null ? null : new Accessory { ID = e.ID, Description = e.Description, ExternalId = e.ExternalId, SortOrder = e.SortOrder, Deleted = e.Deleted };
        }

        public int AddAccessory(Accessory acc)
        {
            return Insert(EquipmentType.Accessory, acc.Description, acc.ExternalId, acc.SortOrder, acc.Deleted);
        }

        public void RemoveAccessory(int accessoryId)
        {
            Remove(accessoryId, EquipmentType.Accessory);
        }

        public void SetAccessory(Accessory acc)
        {
            Set(acc.ID, EquipmentType.Accessory, acc.Description, acc.ExternalId, acc.SortOrder, acc.Deleted);
        }

        /// <summary>Every setting of every settings set of the device prescription.</summary>
        public IList<DeviceSetting> GetDeviceSettingsByPrescriptionID(int prescriptionId)
        {
            List<DeviceSetting> list = new List<DeviceSetting>();
            DeviceRxData rx = Db.DeviceRxs.FirstOrDefault(r => r.ID == prescriptionId);
            if (rx != null)
            {
                for (int i = 0; i < rx.DeviceRxSettings.Count; i++)
                {
                    foreach (KeyValuePair<string, DeviceRxSetting> setting in rx.DeviceRxSettings[i])
                    {
                        object value = setting.Value == null ? null : setting.Value.CurrentValue;
                        list.Add(new DeviceSetting { PrescriptionID = rx.ID, SettingsIndex = i, Name = setting.Key, Value = value == null ? null : value.ToString() });
                    }
                }
            }
            return list;
        }

        /// <summary>The first live equipment of the type with the description (case ignored), in any company.</summary>
        public EquipmentData GetEquipmentByDescription(EquipmentType equipmentType, string equipmentDescription)
        {
            return Database.Copy(Db.Equipment.Where(e => e.EquipmentType == equipmentType && !e.Deleted && SameText(e.Description, equipmentDescription))
                .OrderBy(e => e.ID).FirstOrDefault());
        }

        public EquipmentData GetEquipmentByDescription(EquipmentType equipmentType, string equipmentDescription, int companyID)
        {
            return Database.Copy(Db.Equipment.Where(e => e.EquipmentType == equipmentType && !e.Deleted && e.CompanyID == companyID && SameText(e.Description, equipmentDescription))
                .OrderBy(e => e.ID).FirstOrDefault());
        }

        public DeviceData GetLastDeviceModel(int patientId, DateTime startTime, DateTime endTime)
        {
            DeviceRxData rx = Db.DeviceRxs.Where(r => r.PatientID == patientId && r.Equipment != null && r.RxDate >= startTime && r.RxDate <= endTime)
                .OrderByDescending(r => r.RxDate).ThenByDescending(r => r.ID).FirstOrDefault();
            return rx == null ? null : new DeviceData { DeviceID = rx.Equipment.ID, Model = rx.Equipment.Description, SerialNumber = rx.Equipment.SerialNumber };
        }

        public int DoesDeviceSerialExist(string serialNumber, int patientCompanyId)
        {
            return Db.DeviceRxs.Where(r => r.Equipment != null && r.Equipment.SerialNumber == serialNumber && serialNumber != null)
                .Select(r => r.PatientID).Distinct().Count(p => PatientDataAccess.CompanyIdOfPatient(p) == patientCompanyId);
        }

        /// <summary>Adds the equipment as it is given (type, company and all) and sets its new ID on it.</summary>
        public void AddEquipment(EquipmentData equipment)
        {
            equipment.ID = Db.NextIdentity("Equipment");
            Db.Equipment.Add(Database.Copy(equipment));
        }

        /// <summary>Replaces what is stored of the equipment with the ID in the list type; its company stays.</summary>
        public void UpdateEquipment(EquipmentData equipment, int listTypeID)
        {
            EquipmentType? type = TypeOfList(listTypeID);
            int index = Db.Equipment.FindIndex(e => e.ID == equipment.ID && e.EquipmentType == type);
            if (index >= 0)
            {
                EquipmentData row = Database.Copy(equipment);
                row.EquipmentType = type.Value;
                row.CompanyID = Db.Equipment[index].CompanyID;
                Db.Equipment[index] = row;
            }
        }

        public bool ExternalIDExists(string externalID, int listTypeID, string username)
        {
            return new AppConfigDataAccess().ExternalIDExists(externalID, listTypeID, username);
        }

        private static EquipmentType? TypeOfList(int listTypeID)
        {
            switch ((ListTypes)listTypeID)
            {
                case ListTypes.Masks: return EquipmentType.Mask;
                case ListTypes.Humidifier: return EquipmentType.Humidifier;
                case ListTypes.Accessories: return EquipmentType.Accessory;
                default: return null;
            }
        }

        private static List<GenericListItem> Catalogue(int companyID, EquipmentType type)
        {
            return Db.Equipment.Where(e => e.CompanyID == companyID && e.EquipmentType == type && !e.Deleted)
                .OrderBy(e => e.SortOrder).ThenBy(e => e.Description)
                .Select(e => new GenericListItem(e.ID, e.Description)).ToList();
        }

        private static List<GenericListItem> Children(List<DeviceReferenceRow> table, int parentID)
        {
            return table.Where(r => r.ParentID == parentID).OrderBy(r => r.ID).Select(r => new GenericListItem(r.ID, r.Name)).ToList();
        }

        private static EquipmentData Row(int id, EquipmentType type)
        {
            return Db.Equipment.FirstOrDefault(e => e.ID == id && e.EquipmentType == type);
        }

        /// <summary>Adds a catalogue item in the company of the signed-in user; returns its new ID.</summary>
        private static int Insert(EquipmentType type, string description, string externalId, int sortOrder, bool deleted)
        {
            EncoreIdentity identity = Database.CurrentIdentity;
            EquipmentData row = new EquipmentData
            {
                ID = Db.NextIdentity("Equipment"),
                EquipmentType = type,
                CompanyID = identity != null ? identity.CompanyId : 0,
                Description = description,
                ExternalId = externalId,
                SortOrder = sortOrder,
                Deleted = deleted
            };
            Db.Equipment.Add(row);
            return row.ID;
        }

        private static void Set(int id, EquipmentType type, string description, string externalId, int sortOrder, bool deleted)
        {
            int index = Db.Equipment.FindIndex(e => e.ID == id && e.EquipmentType == type);
            if (index >= 0)
            {
                EquipmentData row = Database.Copy(Db.Equipment[index]);
                row.Description = description;
                row.ExternalId = externalId;
                row.SortOrder = sortOrder;
                row.Deleted = deleted;
                Db.Equipment[index] = row;
            }
        }

        private static void Remove(int id, EquipmentType type)
        {
            int index = Db.Equipment.FindIndex(e => e.ID == id && e.EquipmentType == type);
            if (index >= 0)
            {
                EquipmentData row = Database.Copy(Db.Equipment[index]);
                row.Deleted = true;
                Db.Equipment[index] = row;
            }
        }

        private static bool OfEquipment(EquipmentData equipment, int equipmentID)
        {
            return equipment != null && equipment.ID == equipmentID;
        }

        private static bool SameText(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        private static int CompanyOfUser(string username)
        {
            return UserDataAccess.CompanyIdOfUser(username);
        }
    }
}
