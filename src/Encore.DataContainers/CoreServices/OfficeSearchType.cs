namespace Encore.DataContainers.CoreServices
{
    /// <summary>
    /// The office field a partner-office search matches its text against.
    /// </summary>
    public enum OfficeSearchType
    {
        Name,
        City,
        State,
        PostalCode
    }
}
