using System;
using System.Security.Principal;

namespace Encore.DataContainers.Security
{
    /// <summary>
    /// The thread principal of a signed-in user, around its EncoreIdentity; roles are the
    /// identity's EncoreRoleType values.
    /// </summary>
    public class EncorePrincipal : IPrincipal
    {
        public EncorePrincipal(EncoreIdentity identity)
        {
            this.EncoreIdentity = identity;
        }

        public EncoreIdentity EncoreIdentity { get; private set; }

        public IIdentity Identity
        {
            get { return this.EncoreIdentity; }
        }

        /// <summary>True when the identity holds the role.</summary>
        public bool IsInRole(EncoreRoleType role)
        {
            return this.EncoreIdentity.Roles.Contains(role);
        }

        /// <summary>True when the identity holds the role of that name (either naming style, as the enum spells it).</summary>
        public bool IsInRole(string role)
        {
            EncoreRoleType parsed;
            return Enum.TryParse(role, out parsed) && IsInRole(parsed);
        }
    }
}
