using Encore.DataContainers.BusinessUnits;

namespace Encore.DataContainers.CoreServices
{
    /// <summary>
    /// One partner company found by a company search.
    /// </summary>
    public class CompanySearchResult
    {
        public Company Company { get; set; }
    }
}
