namespace Encore.DataContainers.BusinessUnits
{
    public class OfficeSearchResult
    {
    }
}
