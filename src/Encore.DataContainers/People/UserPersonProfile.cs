namespace Encore.DataContainers.People
{
    /// <summary>
    /// A login together with the person behind it: user name, status and the user's person
    /// record (names, roles and office).
    /// </summary>
    public class UserPersonProfile
    {
        public string Username { get; set; }

        public UserStatus Status { get; set; }

        /// <summary>The person behind the login; its Id is the user id.</summary>
        public EncoreUser WhoAmI { get; set; }
    }
}
