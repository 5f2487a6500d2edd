namespace Encore.DataContainers
{
    public enum ReminderSearchFilters
    {
        AllActive,
        DueDate
    }
}
