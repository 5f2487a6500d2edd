namespace Encore.DataContainers.Communications
{
    public enum ReminderStatus
    {
        Completed,
        Deleted,
        Pending
    }
}
