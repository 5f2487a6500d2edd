namespace Encore.DataContainers.BusinessUnits
{
    /// <summary>
    /// Which offices an office list keeps: all of them, the registered ones, or the computerized
    /// (not registered) ones.
    /// </summary>
    public enum OfficeStateFilter
    {
        UNFILTERED = 0,
        REGISTERED = 1,
        COMPUTERIZED = 2
    }
}
