namespace Encore.DataContainers
{
    /// <summary>
    /// A user's status, and ANY as a query filter. The upper-case names are the same values under
    /// the older naming style.
    /// </summary>
    public enum UserStatus
    {
        ANY = 0,
        Active = 1,
        ACTIVE = Active,
        Deleted = 2,
        DELETED = Deleted
    }
}
