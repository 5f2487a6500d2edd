// Stands in for the SQL Server data tier (Encore.DAL.SQLServer): the tables of equipment, device
// reference lists, prescriptions and modem configuration requests, and the row copies their
// data-access classes hand out.
using System.Collections.Generic;
using System.Reflection;
using Encore.DataContainers;
using Encore.DataContainers.Prescription;

namespace Encore.DAL.SQLServer
{
    public partial class Database
    {
        /// <summary>Every company's equipment catalogue: masks, humidifiers, accessories, therapy devices.</summary>
        public List<EquipmentData> Equipment = new List<EquipmentData>();

        public List<DeviceRxData> DeviceRxs = new List<DeviceRxData>();

        public List<MaskPrescriptionData> MaskPrescriptions = new List<MaskPrescriptionData>();

        public List<HumidifierPrescriptionData> HumidifierPrescriptions = new List<HumidifierPrescriptionData>();

        public List<AccessoryPrescriptionData> AccessoryPrescriptions = new List<AccessoryPrescriptionData>();

        public List<ModemConfigRequest> ModemConfigRequests = new List<ModemConfigRequest>();

        /// <summary>Reference data shipped with the database: unit modes.</summary>
        public List<DeviceReferenceRow> UnitModes = Reference(new[] { "1:0:CPAP", "2:0:Auto CPAP", "3:0:Bi-Level", "4:0:Bi-Level S/T" });

        /// <summary>Device models; ParentID is the unit mode.</summary>
        public List<DeviceReferenceRow> DeviceModels = Reference(new[] { "1:1:CPAP 100", "2:1:CPAP 200", "3:2:Auto 300", "4:3:Bi-Level 400", "5:4:Bi-Level ST 500" });

        /// <summary>Therapy modes; ParentID is the device type's value.</summary>
        public List<DeviceReferenceRow> TherapyModes = Reference(new[] { "1:1:CPAP", "2:2:CPAP", "3:2:AutoCPAP", "4:3:CPAP", "5:3:S", "6:3:ST", "7:3:AutoBiLevel" });

        /// <summary>Data support types; ParentID is the device model.</summary>
        public List<DeviceReferenceRow> DeviceSupportTypes = Reference(new[] { "1:1:SD card", "2:2:SD card", "3:2:Modem", "4:3:SD card", "5:3:Modem", "6:4:SD card", "7:4:Modem", "8:5:Modem" });

        private static List<DeviceReferenceRow> Reference(string[] rows)
        {
            List<DeviceReferenceRow> list = new List<DeviceReferenceRow>();
            foreach (string row in rows)
            {
                string[] parts = row.Split(new[] { ':' }, 3);
                list.Add(new DeviceReferenceRow { ID = int.Parse(parts[0]), ParentID = int.Parse(parts[1]), Name = parts[2] });
            }
            return list;
        }

        /// <summary>A field-by-field copy of a row, so callers never hold the stored row.</summary>
        internal static T Copy<T>(T row) where T : class
        {
            return row == null ? null : (T)memberwiseClone.Invoke(row, null);
        }

        /// <summary>A copy of a device prescription with its equipment and settings copied too.</summary>
        internal static DeviceRxData Copy(DeviceRxData rx)
        {
            DeviceRxData copy = (DeviceRxData)memberwiseClone.Invoke(rx, null);
            copy.Equipment = Copy(rx.Equipment);
            copy.DeviceRxSettings = new List<Dictionary<string, DeviceRxSetting>>();
            foreach (Dictionary<string, DeviceRxSetting> set in rx.DeviceRxSettings)
            {
                Dictionary<string, DeviceRxSetting> setCopy = new Dictionary<string, DeviceRxSetting>();
                foreach (KeyValuePair<string, DeviceRxSetting> setting in set)
                {
                    setCopy[setting.Key] = Copy(setting.Value);
                }
                copy.DeviceRxSettings.Add(setCopy);
            }
            return copy;
        }
    }
}
