namespace Encore.DataContainers.Communications
{
    /// <summary>
    /// A contact reason of a company's list (why a patient was contacted).
    /// </summary>
    public class ContactReasonData
    {
        public int ID { get; set; }
        public string Description { get; set; }
        public string ExternalId { get; set; }
        public int SortOrder { get; set; }
    }
}
