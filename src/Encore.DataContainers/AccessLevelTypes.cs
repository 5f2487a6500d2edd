namespace Encore.DataContainers
{
    /// <summary>
    /// The access a user has on a patient and its reminders: none, or read.
    /// </summary>
    public enum AccessLevelTypes
    {
        None = 0,
        Read = 1
    }
}
