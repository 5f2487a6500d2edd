using System.Collections.Generic;

namespace Encore.DataContainers.CoreServices
{
    /// <summary>
    /// One window of an authorization search and the number of authorizations the whole search found.
    /// </summary>
    public class AuthorizationSearchResult
    {
        public AuthorizationSearchResult()
        {
            this.Authorizations = new List<AuthorizedCompany>();
        }

        public IList<AuthorizedCompany> Authorizations { get; set; }

        public int TotalRecords { get; set; }
    }
}
