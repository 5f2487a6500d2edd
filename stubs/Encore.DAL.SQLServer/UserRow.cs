// Stands in for the SQL Server data tier (Encore.DAL.SQLServer): one row of the Users table.
using System;
using System.Collections.Generic;
using Encore.DataContainers;
using Encore.DataContainers.BusinessUnits;
using Encore.DataContainers.People;

namespace Encore.DAL.SQLServer
{
    /// <summary>
    /// A login: user name, password, locked flag, roles, office, company, status and the names of
    /// the person behind it. Id is the user id, which is also the user's person id.
    /// </summary>
    public class UserRow
    {
        public UserRow()
        {
            this.Roles = new List<EncoreRoleType>();
            this.Status = UserStatus.Active;
        }

        public int Id { get; set; }

        public Guid Guid { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public bool Locked { get; set; }

        /// <summary>Replace the list rather than changing it in place, so a rollback restores it.</summary>
        public List<EncoreRoleType> Roles { get; set; }

        public int OfficeId { get; set; }

        public int CompanyId { get; set; }

        public UserStatus Status { get; set; }

        public string Title { get; set; }

        public string FirstName { get; set; }

        public string MiddleName { get; set; }

        public string LastName { get; set; }

        /// <summary>Whether the user must change the password at the next login.</summary>
        public bool PasswordExpired { get; set; }

        /// <summary>
        /// Whether the row's status passes a status filter: ANY passes every status, and the two
        /// spellings of a status (Active and ACTIVE, Deleted and DELETED) are the same status.
        /// </summary>
        public bool HasStatus(UserStatus filter)
        {
            return filter == UserStatus.ANY || Normal(this.Status) == Normal(filter);
        }

        /// <summary>The login as a profile: user name, status and the person with roles and office.</summary>
        public UserPersonProfile ToProfile()
        {
            Office office = OfficeDataAccess.OfficeRow(this.OfficeId);
            EncoreUser person = new EncoreUser
            {
                Id = this.Id,
                GUID = this.Guid,
                Title = this.Title,
                FirstName = this.FirstName,
                MiddleName = this.MiddleName,
                LastName = this.LastName,
                Roles = new List<EncoreRoleType>(this.Roles),
                PersonsOffice = office == null ? null : OfficeDataAccess.ReadOffice(office)
            };
            return new UserPersonProfile { Username = this.UserName, Status = this.Status, WhoAmI = person };
        }

        private static UserStatus Normal(UserStatus status)
        {
            if (status == UserStatus.ACTIVE) return UserStatus.Active;
            if (status == UserStatus.DELETED) return UserStatus.Deleted;
            return status;
        }
    }
}
