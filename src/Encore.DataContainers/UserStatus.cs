namespace Encore.DataContainers
{
    public enum UserStatus
    {
        ACTIVE,
        ANY,
        Active,
        DELETED,
        Deleted
    }
}
