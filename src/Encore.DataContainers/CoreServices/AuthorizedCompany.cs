using System;

namespace Encore.DataContainers.CoreServices
{
    /// <summary>
    /// One authorization: a partner company's office allowed access to the granting company's
    /// patients, at an access level.
    /// </summary>
    public class AuthorizedCompany
    {
        public int CompanyId { get; set; }

        public Guid CompanyGuid { get; set; }

        public string CompanyName { get; set; }

        public int OfficeId { get; set; }

        public Guid OfficeGuid { get; set; }

        public string OfficeName { get; set; }

        public int AccessLevel { get; set; }
    }
}
