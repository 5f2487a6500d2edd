using System.Collections.Generic;
using System.Security.Principal;
using System.Text;
using System.Threading;
using Encore.DAL.Interface;
using Encore.DataContainers;
using Encore.DataContainers.People;
using Encore.DI;

namespace Encore.BL.Security
{
    /// <summary>
    /// Look-ups of logins and their persons, and the making of unique user names.
    /// </summary>
    public class UserFacade
    {
        private const int MaxUsernameBaseLength = 40;

        private IRIAdminDataAccess ada;

        private UserFacade(IRIAdminDataAccess ada)
        {
            this.ada = ada;
        }

        public static UserFacade Factory()
        {
            return new UserFacade((IRIAdminDataAccess)DIContext.GetObject("RIAdminDataAccess"));
        }

        /// <summary>The principal of the calling thread, as the web application set it after login.</summary>
        public static IPrincipal GetCurrentUser()
        {
            return Thread.CurrentPrincipal;
        }

        /// <summary>The login and its person, or null for an unknown user name.</summary>
        public UserPersonProfile GetProfile(string username)
        {
            return ada.GetUserProfile(username);
        }

        /// <summary>The person of a user, or null for an unknown user id.</summary>
        public Person GetPersonByUserId(int userId)
        {
            return ada.GetPersonByUserId(userId);
        }

        /// <summary>Users of the status who hold the role and belong to an office of the type.</summary>
        public IList<UserPersonProfile> GetUsersByRole(EncoreRoleType role, OfficeTypes officeType, UserStatus status)
        {
            return ada.GetUsersByRole(role, officeType, status);
        }

        public bool UserExists(string username)
        {
            return ada.UserExists(username);
        }

        /// <summary>
        /// The company's admin user name: the letters and digits of the company name in lower case
        /// followed by "admin", made unique. For example "Acme Sleep, Inc." gives "acmesleepincadmin".
        /// </summary>
        public string CreateCompanyAdminUsername(string companyName)
        {
            StringBuilder name = new StringBuilder();
            foreach (char c in companyName ?? string.Empty)
            {
                if (char.IsLetterOrDigit(c) && c < 128 && name.Length < MaxUsernameBaseLength)
                {
                    name.Append(char.ToLowerInvariant(c));
                }
            }
            name.Append("admin");
            return GetUniqueUsername(name.ToString());
        }

        /// <summary>
        /// The user name itself when no user has it, else the name followed by the smallest number
        /// from 1 up that gives a free name ("jsmith", "jsmith1", "jsmith2"...).
        /// </summary>
        public string GetUniqueUsername(string username)
        {
            string candidate = username;
            int suffix = 0;
            while (ada.UserExists(candidate))
            {
                suffix++;
                candidate = username + suffix.ToString();
            }
            return candidate;
        }
    }
}
