using System.Collections.Generic;

namespace Encore.DataContainers.Security
{
    /// <summary>
    /// The identity of a signed-in user: login name, user id, company, office, office type,
    /// company country, roles and whether the user's patients are filtered by patient group.
    /// The web application builds it after login and sets it on the thread principal.
    /// </summary>
    public class EncoreIdentity : IEncoreIdentity
    {
        public EncoreIdentity()
        {
            this.Roles = new List<EncoreRoleType>();
        }

        public string Name { get; set; }

        public string AuthenticationType
        {
            get { return "Encore"; }
        }

        public bool IsAuthenticated
        {
            get { return !string.IsNullOrEmpty(this.Name); }
        }

        public int UserId { get; set; }

        public int CompanyId { get; set; }

        public int OfficeId { get; set; }

        public OfficeTypes OfficeType { get; set; }

        public Country CompanyCountry { get; set; }

        public List<EncoreRoleType> Roles { get; set; }

        public bool IsPatientGroupFilterEnabled { get; set; }
    }
}
