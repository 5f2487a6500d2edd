namespace Encore.DataContainers.Communications
{
    /// <summary>
    /// The date a template's interval counts from: the patient's setup date or the current date.
    /// </summary>
    public enum ReminderIntervalType
    {
        Setup,
        Current
    }
}
