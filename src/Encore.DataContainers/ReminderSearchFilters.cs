namespace Encore.DataContainers
{
    /// <summary>
    /// The reminder field that the search criteria of a reminder search is matched against.
    /// </summary>
    public enum ReminderSearchFilters
    {
        AllActive,
        DueDate
    }
}
