namespace Encore.DataContainers
{
    /// <summary>
    /// The access a user has on a patient (and the reminders of that patient).
    /// </summary>
    public enum AccessLevelTypes
    {
        None = 0,
        Read = 1,
        ReadWrite = 2
    }
}
