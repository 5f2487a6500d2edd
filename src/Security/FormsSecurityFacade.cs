using Encore.DAL.Interface;
using Encore.DI;

namespace Encore.BL.Security
{
    /// <summary>
    /// Security operations on logins of the forms-authentication user store: locking and
    /// unlocking accounts. Factory hands out a SecurityFacade_OLD, which also resets passwords.
    /// </summary>
    public class FormsSecurityFacade
    {
        /// <summary>The user store.</summary>
        protected IRIAdminDataAccess Users { get; private set; }

        protected FormsSecurityFacade()
        {
            this.Users = (IRIAdminDataAccess)DIContext.GetObject("RIAdminDataAccess");
        }

        public static FormsSecurityFacade Factory()
        {
            return new SecurityFacade_OLD();
        }

        /// <summary>Locks the user's account when lockState is non-zero and unlocks it when it is 0.</summary>
        public void ToggleUserLock(string username, int lockState)
        {
            this.Users.SetUserLock(username, lockState != 0);
        }
    }
}
