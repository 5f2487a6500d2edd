namespace Encore.DataContainers
{
    /// <summary>
    /// An item of a user-maintained list, with its sort order and External ID.
    /// </summary>
    public class EncoreListItem : GenericListItem
    {
        public int SortOrder { get; set; }

        public string ExternalId { get; set; }
    }
}
