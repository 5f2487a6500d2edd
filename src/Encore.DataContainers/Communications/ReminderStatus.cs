namespace Encore.DataContainers.Communications
{
    /// <summary>
    /// The status of a reminder as shown to users.
    /// </summary>
    public enum ReminderStatus
    {
        Completed,
        Deleted,
        Pending
    }
}
