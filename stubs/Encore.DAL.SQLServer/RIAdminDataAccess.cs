// Stands in for the SQL Server data tier (Encore.DAL.SQLServer): company accounts, admin logins,
// referral accounts and agreements, and the user store, on the Companies, CompanyAccounts, Users,
// Agreements and ReferralResults tables of the in-memory database.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Encore.DAL.Interface;
using Encore.DataContainers;
using Encore.DataContainers.BusinessUnits;
using Encore.DataContainers.CoreServices;
using Encore.DataContainers.People;
using Encore.DataContainers.Security;
using Encore.DataContainers.SR;
using Encore.Features;

namespace Encore.DAL.SQLServer
{
    /// <summary>
    /// Back-office data: companies found by sold-to and ship-to, their admin logins and active
    /// flag, referral accounts, agreements, and the logins the security facades work on.
    /// </summary>
    public class RIAdminDataAccess : IRIAdminDataAccess
    {
        private static Database Db
        {
            get { return Database.Current; }
        }

        private static bool Same(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>The back-office row of a company, added (active, with a new GUID) when it has none.</summary>
        private static Database.CompanyAccountRow Account(int companyId)
        {
            Database.CompanyAccountRow row = Db.CompanyAccounts.FirstOrDefault(a => a.CompanyId == companyId);
            if (row == null)
            {
                row = new Database.CompanyAccountRow { CompanyId = companyId, CompanyGuid = Guid.NewGuid(), Active = true };
                Db.CompanyAccounts.Add(row);
            }
            return row;
        }

        /// <summary>The company whose sold-to and ship-to are both the given ids, or null.</summary>
        private static Company CompanyOf(string soldToCompanyID, string shipToCompanyID)
        {
            return Db.Companies.FirstOrDefault(c => c.SoldToCompanyId == soldToCompanyID && c.ShipToCompanyId == shipToCompanyID);
        }

        private static Country CountryOf(string countryCode)
        {
            string name = Enum.GetNames(typeof(Country)).FirstOrDefault(n => Same(n, countryCode));
            return name == null ? Country.None : (Country)Enum.Parse(typeof(Country), name);
        }

        private static int InsertCompany(Company company, string csrID, string countryCode, int lcid)
        {
            Company row = OfficeDataAccess.CopyCompany(company);
            row.Id = Db.NextIdentity("Companies");
            Db.Companies.Add(row);
            Db.CompanyAccounts.Add(new Database.CompanyAccountRow
            {
                CompanyId = row.Id, CompanyGuid = Guid.NewGuid(), CsrId = csrID, Active = true,
                CountryCode = countryCode == null ? null : countryCode.ToUpperInvariant(), LCID = lcid
            });
            return row.Id;
        }

        private static void InsertAdmin(int companyId, string username, string password)
        {
            Db.InsertUser(new UserRow
            {
                UserName = username, Password = password, CompanyId = companyId,
                Roles = new List<EncoreRoleType> { EncoreRoleType.CompanyAdmin }
            });
        }

        public int CompanyExists(string soldToCompanyId, string shipToCompanyId)
        {
            bool soldTo = Db.Companies.Any(c => c.SoldToCompanyId == soldToCompanyId);
            bool shipTo = Db.Companies.Any(c => c.ShipToCompanyId == shipToCompanyId);
            return (soldTo ? 2 : 0) + (shipTo ? 1 : 0);
        }

        public bool NamedCompanyExists(string companyName)
        {
            return Db.Companies.Any(c => Same(c.Name, companyName));
        }

        /// <summary>False for an unknown company; else the company's active flag (true without a back-office row).</summary>
        public bool CompanyActive(int ownedByCompanyID)
        {
            Database.CompanyAccountRow row = Db.CompanyAccounts.FirstOrDefault(a => a.CompanyId == ownedByCompanyID);
            return Db.Companies.Any(c => c.Id == ownedByCompanyID) && (row == null || row.Active);
        }

        /// <summary>
        /// Inserts the active company and its admin login (role CompanyAdmin) and gives back the
        /// company's id; false, with nothing written, when the user name is taken.
        /// </summary>
        public bool CreateCompanyAccount(string soldToCompanyID, string shipToCompanyID, string companyName, string csrID, string countryCode, string username, string password, ref int companyID)
        {
            if (UserExists(username))
            {
                return false;
            }
            Company company = new Company
            {
                Name = companyName, SoldToCompanyId = soldToCompanyID, ShipToCompanyId = shipToCompanyID,
                ShippedToCountry = CountryOf(countryCode), Type = CompanyTypes.DME
            };
            companyID = InsertCompany(company, csrID, countryCode, 0);
            InsertAdmin(companyID, username, password);
            return true;
        }

        /// <summary>Adds an admin login to the company with both ids; false when there is none or the name is taken.</summary>
        public bool CreateCompanyAdminAccount(string soldToCompanyID, string shipToCompanyID, string csrID, string username, string password)
        {
            Company company = CompanyOf(soldToCompanyID, shipToCompanyID);
            if (company == null || UserExists(username))
            {
                return false;
            }
            InsertAdmin(company.Id, username, password);
            Account(company.Id).CsrId = csrID;
            return true;
        }

        /// <summary>Sets the active flag of the company with both ids; false when there is none.</summary>
        public bool ActivateCompanyAccount(string soldToCompanyID, string shipToCompanyID, string csrID, bool activate)
        {
            Company company = CompanyOf(soldToCompanyID, shipToCompanyID);
            if (company == null)
            {
                return false;
            }
            Database.CompanyAccountRow account = Account(company.Id);
            account.Active = activate;
            account.CsrId = csrID;
            return true;
        }

        /// <summary>
        /// Inserts the company, its admin login and its users (each with the user name, status,
        /// names and roles given, and a password to be set at first login); sets company.Id.
        /// </summary>
        public void CreateReferralAccount(Company company, IList<UserPersonProfile> users, string adminUsername, string adminPwd, int LCID, out int companyID)
        {
            string taken = users.Select(u => u.Username).Concat(new[] { adminUsername })
                .GroupBy(n => n, StringComparer.OrdinalIgnoreCase).Where(g => g.Count() > 1 || UserExists(g.Key)).Select(g => g.Key).FirstOrDefault();
            if (taken != null)
            {
                throw new ArgumentException("The user name " + taken + " is taken.", "users");
            }
            companyID = InsertCompany(company, null, company.ShippedToCountry == Country.None ? null : company.ShippedToCountry.ToString(), LCID);
            company.Id = companyID;
            InsertAdmin(companyID, adminUsername, adminPwd);
            foreach (UserPersonProfile user in users)
            {
                EncoreUser person = user.WhoAmI ?? new EncoreUser();
                Db.InsertUser(new UserRow
                {
                    UserName = user.Username, CompanyId = companyID, Status = user.Status, PasswordExpired = true,
                    OfficeId = person.PersonsOffice == null ? 0 : person.PersonsOffice.Id,
                    Title = person.Title, FirstName = person.FirstName, MiddleName = person.MiddleName, LastName = person.LastName,
                    Roles = new List<EncoreRoleType>(person.Roles)
                });
            }
        }

        /// <summary>Sets the company's sold-to and ship-to to the seeds, each counted up until no company has it.</summary>
        public void GetUniqueSoldToShipTo(Company company, string soldToSeed, string shipToSeed)
        {
            company.SoldToCompanyId = Unique(soldToSeed, id => Db.Companies.Any(c => c.SoldToCompanyId == id));
            company.ShipToCompanyId = Unique(shipToSeed, id => Db.Companies.Any(c => c.ShipToCompanyId == id));
        }

        /// <summary>The seed when free, else the next free number above it (numeric text; an empty or non-numeric seed starts at 1).</summary>
        private static string Unique(string seed, Func<string, bool> exists)
        {
            decimal number;
            bool numeric = decimal.TryParse(seed, System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out number);
            string candidate = numeric ? seed : "1";
            if (!numeric)
            {
                number = 1;
            }
            while (exists(candidate))
            {
                number++;
                candidate = number.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            return candidate;
        }

        public void InsertReferralAccountCreationResult(string passPhrase, string initialUsername, string refResult)
        {
            Db.ReferralResults.Add(new Database.ReferralResultRow { PassPhrase = passPhrase, InitialUsername = initialUsername, Result = refResult, CreatedOn = DateTime.Now });
        }

        /// <summary>Records the resupply agreement for the signed-in user's company, with the names of who accepted it.</summary>
        public void InsertResupplyAgreement(DateTime dateAccepted, string digitalSignature, LicenseType agreementType, SRLicenseAgreedUser authorizedUser, string agreementText)
        {
            Database.AgreementRow row = NewAgreement(Thread.CurrentPrincipal == null ? null : Thread.CurrentPrincipal.Identity.Name, dateAccepted, digitalSignature, agreementType, agreementText);
            row.IsResupply = true;
            row.AuthorizedUserName = authorizedUser.UserName;
            row.AuthorizedFirstName = authorizedUser.FirstName;
            row.AuthorizedLastName = authorizedUser.LastName;
            row.AuthorizedTitle = authorizedUser.Title;
        }

        /// <summary>Records the agreement as accepted by the signed-in user.</summary>
        public void InsertAgreement(DateTime dateAccepted, string digitalSignature, LicenseType agreementType, string agreementText)
        {
            NewAgreement(Thread.CurrentPrincipal == null ? null : Thread.CurrentPrincipal.Identity.Name, dateAccepted, digitalSignature, agreementType, agreementText);
        }

        public void InsertAgreement(string userName, DateTime dateAccepted, string digitalSignature, LicenseType agreementType, string agreementText)
        {
            NewAgreement(userName, dateAccepted, digitalSignature, agreementType, agreementText);
        }

        /// <summary>Adds an agreement row for the user (the user's company, else the principal's).</summary>
        private static Database.AgreementRow NewAgreement(string userName, DateTime dateAccepted, string digitalSignature, LicenseType agreementType, string agreementText)
        {
            UserRow user = UserDataAccess.UserByName(userName);
            Database.AgreementRow row = new Database.AgreementRow
            {
                Id = Db.NextIdentity("Agreements"), UserName = userName, CompanyId = user == null ? Database.CurrentCompanyId : user.CompanyId,
                DateAccepted = dateAccepted, DigitalSignature = digitalSignature, AgreementType = agreementType, AgreementText = agreementText
            };
            Db.Agreements.Add(row);
            return row;
        }

        /// <summary>Whether any login, of any status, has the user name (case ignored).</summary>
        public bool UserExists(string username)
        {
            return UserDataAccess.UserByName(username) != null;
        }

        public UserPersonProfile GetUserProfile(string username)
        {
            UserRow row = UserDataAccess.UserByName(username);
            return row == null ? null : row.ToProfile();
        }

        public Person GetPersonByUserId(int userId)
        {
            UserRow row = Db.Users.FirstOrDefault(u => u.Id == userId);
            return row == null ? null : row.ToProfile().WhoAmI;
        }

        /// <summary>Users of the status holding the role whose office is of the type, of the signed-in company when one is signed in, by last and first name.</summary>
        public IList<UserPersonProfile> GetUsersByRole(EncoreRoleType role, OfficeTypes officeType, UserStatus status)
        {
            int companyId = Database.CurrentCompanyId;
            return Db.Users
                .Where(u => u.HasStatus(status) && u.Roles.Contains(role) && (companyId == 0 || u.CompanyId == companyId))
                .Where(u => { Office office = OfficeDataAccess.OfficeRow(u.OfficeId); return office != null && office.Type == officeType; })
                .OrderBy(u => u.LastName, StringComparer.OrdinalIgnoreCase).ThenBy(u => u.FirstName, StringComparer.OrdinalIgnoreCase)
                .Select(u => u.ToProfile()).ToList();
        }

        /// <summary>Sets the user's locked flag; an unknown user name changes nothing.</summary>
        public void SetUserLock(string username, bool locked)
        {
            UserRow row = UserDataAccess.UserByName(username);
            if (row != null)
            {
                row.Locked = locked;
            }
        }

        /// <summary>Stores the user's new password; an unknown user name changes nothing.</summary>
        public void SetUserPassword(string username, string password)
        {
            UserRow row = UserDataAccess.UserByName(username);
            if (row != null)
            {
                row.Password = password;
            }
        }
    }
}
