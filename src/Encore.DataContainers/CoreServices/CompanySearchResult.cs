namespace Encore.DataContainers.CoreServices
{
    public class CompanySearchResult
    {
    }
}
