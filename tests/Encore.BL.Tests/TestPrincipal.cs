using System.Threading;
using Encore.DataContainers;
using Encore.DataContainers.Security;

namespace Encore.BL.Tests
{
    /// <summary>
    /// Sets the thread principal the way the web application does after login.
    /// </summary>
    internal static class TestPrincipal
    {
        public static EncoreIdentity Set(string name, int userId, int companyId, int officeId, OfficeTypes officeType, params EncoreRoleType[] roles)
        {
            EncoreIdentity identity = new EncoreIdentity
            {
                Name = name,
                UserId = userId,
                CompanyId = companyId,
                OfficeId = officeId,
                OfficeType = officeType
            };
            identity.Roles.AddRange(roles);
            Thread.CurrentPrincipal = new EncorePrincipal(identity);
            return identity;
        }
    }
}
