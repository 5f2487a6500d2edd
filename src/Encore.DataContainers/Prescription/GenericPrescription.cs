using System;

namespace Encore.DataContainers.Prescription
{
    /// <summary>
    /// A prescription of any kind (device, mask, humidifier, accessory) as one list shows them.
    /// </summary>
    public class GenericPrescription
    {
        public int PrescriptionID { get; set; }

        public int PatientID { get; set; }

        public int InteractionID { get; set; }

        public EquipmentType EquipmentType { get; set; }

        public int EquipmentID { get; set; }

        public string Description { get; set; }

        public string SerialNumber { get; set; }

        public DateTime RxDate { get; set; }
    }
}
