namespace Encore.DataContainers
{
    /// <summary>
    /// A humidifier of the company's equipment catalogue; Deleted marks one taken off the list.
    /// </summary>
    public class Humidifier
    {
        public int ID { get; set; }

        public string Description { get; set; }

        public string ExternalId { get; set; }

        public int SortOrder { get; set; }

        public bool Deleted { get; set; }
    }
}
