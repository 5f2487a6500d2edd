namespace Encore.DataContainers
{
    /// <summary>
    /// Status filter of reminders and MyDay items.
    /// </summary>
    public enum Status
    {
        All
    }
}
