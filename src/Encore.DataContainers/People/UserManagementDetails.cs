using System;

namespace Encore.DataContainers.People
{
    /// <summary>
    /// One login row of the company user report.
    /// </summary>
    public class UserManagementDetails
    {
        public string UserName { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string OfficeName { get; set; }

        public string Status { get; set; }

        public bool Active { get; set; }

        public string UserAccessFilter { get; set; }

        public string Description { get; set; }

        public int AssignedPatients { get; set; }

        /// <summary>DateTime.MinValue when the user never logged in.</summary>
        public DateTime LastLogIn { get; set; }

        public string ExternalID { get; set; }
    }
}
