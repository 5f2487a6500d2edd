namespace Encore.DataContainers.Communications
{
    public enum ReminderIntervalType
    {
        Setup
    }
}
