using System;
using System.Collections.Generic;

namespace Encore.DataContainers.Prescription
{
    /// <summary>
    /// A patient's therapy device prescription: the device (Equipment, with its serial number)
    /// and its settings sets, each a dictionary of settings by name. ID 0 means no prescription.
    /// </summary>
    public class DeviceRxData
    {
        public DeviceRxData()
        {
            this.DeviceRxSettings = new List<Dictionary<string, DeviceRxSetting>>();
        }

        public int ID { get; set; }

        public int PatientID { get; set; }

        public int InteractionID { get; set; }

        public EquipmentData Equipment { get; set; }

        public DateTime RxDate { get; set; }

        public DateTime DeliveryDate { get; set; }

        public IList<Dictionary<string, DeviceRxSetting>> DeviceRxSettings { get; set; }

        public DateTime LastUpdateTime { get; set; }
    }
}
