namespace Encore.DataContainers.Communications
{
    /// <summary>
    /// A contact type of a company's list (how a patient was contacted).
    /// </summary>
    public class ContactTypeData
    {
        public int ID { get; set; }
        public string Description { get; set; }
        public string ExternalId { get; set; }
        public int SortOrder { get; set; }
    }
}
