using System.Collections.Generic;

namespace Encore.DataContainers.People
{
    /// <summary>
    /// The person behind a login, with the roles the user holds.
    /// </summary>
    public class EncoreUser : Person
    {
        public EncoreUser()
        {
            this.Roles = new List<EncoreRoleType>();
        }

        public List<EncoreRoleType> Roles { get; set; }

        /// <summary>True when the user holds the role.</summary>
        public bool IsA(EncoreRoleType role)
        {
            return this.Roles.Contains(role);
        }
    }
}
