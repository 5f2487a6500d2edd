namespace Encore.DataContainers.BusinessUnits
{
    public enum OfficeStateFilter
    {
        COMPUTERIZED,
        REGISTERED,
        UNFILTERED
    }
}
