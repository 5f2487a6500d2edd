namespace Encore.DataContainers.Entity
{
    /// <summary>
    /// The kind of record a user-defined field belongs to.
    /// </summary>
    public enum UserFieldDefinitionEntity
    {
        Physician,
        SleepLab
    }
}
