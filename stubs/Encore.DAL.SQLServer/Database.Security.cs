// Stands in for the SQL Server data tier (Encore.DAL.SQLServer): the tables of the security and
// back-office area (users, company accounts, agreements, referral results, the system message,
// authorizations and registered mappings).
using System;
using System.Collections.Generic;
using Encore.Features;

namespace Encore.DAL.SQLServer
{
    public partial class Database
    {
        /// <summary>
        /// Logins. Insert with InsertUser, which assigns Id and Guid. Status Active/ACTIVE and
        /// Deleted/DELETED mean the same: filter with UserRow.HasStatus.
        /// </summary>
        public List<UserRow> Users = new List<UserRow>();

        /// <summary>
        /// The back-office side of a company (one row a company at most): its GUID, the CSR who
        /// last changed it, whether it is active, its country code and locale. A company without a
        /// row is active and has no GUID; a company inserted gets its row, and the back-office
        /// writes (RIAdminDataAccess.Account) add it on first need.
        /// </summary>
        public List<CompanyAccountRow> CompanyAccounts = new List<CompanyAccountRow>();

        /// <summary>Accepted agreements, resupply agreements included; Id from NextIdentity("Agreements").</summary>
        public List<AgreementRow> Agreements = new List<AgreementRow>();

        /// <summary>The outcomes of referral account creations.</summary>
        public List<ReferralResultRow> ReferralResults = new List<ReferralResultRow>();

        /// <summary>The system message (one at most); Id from NextIdentity("SystemMessages").</summary>
        public List<SystemMessageRow> SystemMessages = new List<SystemMessageRow>();

        /// <summary>Which users acknowledged which system message.</summary>
        public List<SystemMessageAckRow> SystemMessageAcks = new List<SystemMessageAckRow>();

        /// <summary>Authorizations a company grants partner offices.</summary>
        public List<AuthorizationRow> Authorizations = new List<AuthorizationRow>();

        /// <summary>Registered physicians (MappedId) and sleep labs a company took onto its lists.</summary>
        public List<MappingRow> RegisteredPhysicianMappings = new List<MappingRow>();

        public List<MappingRow> RegisteredSleepLabMappings = new List<MappingRow>();

        /// <summary>
        /// Adds a login, assigning its Id and Guid; returns the Id. A user is a person, so the Id
        /// comes from the persons' identity ("Persons") and no other person has it.
        /// </summary>
        public int InsertUser(UserRow user)
        {
            user.Id = NextIdentity("Persons");
            user.Guid = Guid.NewGuid();
            Users.Add(user);
            return user.Id;
        }

        public class CompanyAccountRow
        {
            public int CompanyId;
            public Guid CompanyGuid;
            public string CsrId;
            public bool Active;
            public string CountryCode;
            public int LCID;
        }

        public class AgreementRow
        {
            public int Id;
            public string UserName;
            public int CompanyId;
            public DateTime DateAccepted;
            public string DigitalSignature;
            public LicenseType AgreementType;
            public string AgreementText;
            /// <summary>For a resupply agreement: who accepted it for the company (names copied).</summary>
            public bool IsResupply;
            public string AuthorizedUserName;
            public string AuthorizedFirstName;
            public string AuthorizedLastName;
            public string AuthorizedTitle;
        }

        public class ReferralResultRow
        {
            public string PassPhrase;
            public string InitialUsername;
            public string Result;
            public DateTime CreatedOn;
        }

        public class SystemMessageRow
        {
            public int Id;
            public string Message;
            public DateTime StartDate;
            public DateTime EndDate;
        }

        public class SystemMessageAckRow
        {
            public int MessageId;
            public int UserId;
        }

        /// <summary>CompanyId grants AuthorizedOfficeId of AuthorizedCompanyId access; a deleted one is inactive.</summary>
        public class AuthorizationRow
        {
            public int CompanyId;
            public int AuthorizedCompanyId;
            public int AuthorizedOfficeId;
            public int AccessLevel;
            public bool Active;
        }

        public class MappingRow
        {
            public int CompanyId;
            public int MappedId;
        }
    }
}
