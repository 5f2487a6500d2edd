namespace Encore.BL.Security
{
    /// <summary>
    /// The older security facade, kept for password resets.
    /// </summary>
    public class SecurityFacade_OLD : FormsSecurityFacade
    {
        /// <summary>Gives the user a new random password, stores it and returns it.</summary>
        public string ResetPassword(string username)
        {
            string password = UserManagement.CreateEnhancedRandomPassword();
            this.Users.SetUserPassword(username, password);
            return password;
        }
    }
}
