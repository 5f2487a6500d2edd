namespace Encore.DataContainers.People
{
    /// <summary>
    /// A user of an office as the office user lists show it: names, the admin and clinical role
    /// that win by precedence, and flags for the modem and reporting roles.
    /// </summary>
    public class UserBrief
    {
        public int EncoreUserId { get; set; }

        public string UserName { get; set; }

        public string Title { get; set; }

        public string FirstName { get; set; }

        public string MiddleName { get; set; }

        public string LastName { get; set; }

        public int OfficeId { get; set; }

        public EncoreRoleType AdminRole { get; set; }

        public EncoreRoleType ClinicalRole { get; set; }

        public bool HasModemRole { get; set; }

        public bool HasReportingRole { get; set; }

        public bool IsDeleted { get; set; }
    }
}
