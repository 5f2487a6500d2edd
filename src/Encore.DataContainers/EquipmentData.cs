namespace Encore.DataContainers
{
    /// <summary>
    /// A piece of equipment of any type (mask, humidifier, accessory, therapy device) in a
    /// company's catalogue; on a prescription it also carries the unit's serial number.
    /// </summary>
    public class EquipmentData
    {
        public int ID { get; set; }

        public EquipmentType EquipmentType { get; set; }

        public int CompanyID { get; set; }

        public string Description { get; set; }

        public string ExternalId { get; set; }

        public int SortOrder { get; set; }

        public bool Deleted { get; set; }

        public string SerialNumber { get; set; }
    }
}
