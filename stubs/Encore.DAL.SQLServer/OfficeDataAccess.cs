// Stands in for the SQL Server data tier (Encore.DAL.SQLServer): offices, their companies, users,
// logos and time zones, on the in-memory database.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Encore.DAL.Interface;
using Encore.DataContainers;
using Encore.DataContainers.BusinessUnits;
using Encore.DataContainers.People;
using Encore.DataContainers.Settings;

namespace Encore.DAL.SQLServer
{
    /// <summary>
    /// Offices and companies on the Offices and Companies tables; users from the Users table.
    /// </summary>
    public class OfficeDataAccess : IOfficeDataAccess
    {
        private const string OfficeLogo = "Office";

        private static Database Db
        {
            get { return Database.Current; }
        }

        /// <summary>A copy of an office row with its company filled from Companies.</summary>
        internal static Office ReadOffice(Office row)
        {
            Office office = Database.Copy(row);
            Address address = row.Address ?? new Address();
            office.Address = new Address { Street1 = address.Street1, Street2 = address.Street2, City = address.City, State = address.State, PostalCode = address.PostalCode };
            office.ParentCompany = ReadCompany(CompanyIdOf(row)) ?? new Company { Id = CompanyIdOf(row) };
            return office;
        }

        /// <summary>A copy of the company row, or null.</summary>
        internal static Company ReadCompany(int companyId)
        {
            Company row = Db.Companies.FirstOrDefault(c => c.Id == companyId);
            return row == null ? null : CopyCompany(row);
        }

        internal static Company CopyCompany(Company c)
        {
            return new Company
            {
                Id = c.Id, Name = c.Name, SoldToCompanyId = c.SoldToCompanyId, ShipToCompanyId = c.ShipToCompanyId,
                ShippedToCountry = c.ShippedToCountry, FeatureSetID = c.FeatureSetID, Type = c.Type, AccountWizardCompleted = c.AccountWizardCompleted
            };
        }

        internal static int CompanyIdOf(Office row)
        {
            return row.ParentCompany == null ? 0 : row.ParentCompany.Id;
        }

        internal static Office OfficeRow(int officeId)
        {
            return Db.Offices.FirstOrDefault(o => o.Id == officeId);
        }

        private static List<Office> Read(IEnumerable<Office> rows)
        {
            return rows.OrderBy(o => o.Name, StringComparer.OrdinalIgnoreCase).Select(ReadOffice).ToList();
        }

        public List<Office> GetAllOffices()
        {
            return Read(Db.Offices);
        }

        public List<Office> GetAllOffices(int companyId)
        {
            return Read(Db.Offices.Where(o => CompanyIdOf(o) == companyId));
        }

        public List<Office> GetAllOffices(OfficeTypes officeType)
        {
            return Read(Db.Offices.Where(o => o.Type == officeType));
        }

        public List<Office> GetAllOffices(int companyId, OfficeTypes officeType)
        {
            return Read(Db.Offices.Where(o => CompanyIdOf(o) == companyId && o.Type == officeType));
        }

        public List<OfficeBase> GetAllOfficesBaseInfo(int companyId, int? officeId, OfficeTypes officeType, bool? registered)
        {
            return Db.Offices
                .Where(o => CompanyIdOf(o) == companyId && o.Type == officeType
                    && (!officeId.HasValue || o.Id == officeId.Value)
                    && (!registered.HasValue || o.IsRegistered == registered.Value))
                .OrderBy(o => o.Name, StringComparer.OrdinalIgnoreCase)
                .Select(o => new OfficeBase { OfficeId = o.Id, OfficeGuid = o.OfficeGuid, OfficeName = o.Name, ExternalId = o.ExternalId, OfficeType = o.Type, IsRegistered = o.IsRegistered })
                .ToList();
        }

        private static OfficeSearchResult ToSearchResult(Office o)
        {
            Company company = ReadCompany(CompanyIdOf(o));
            Address address = o.Address ?? new Address();
            return new OfficeSearchResult
            {
                OfficeId = o.Id, OfficeGuid = o.OfficeGuid, OfficeName = o.Name, ExternalId = o.ExternalId,
                CompanyName = company == null ? null : company.Name, City = address.City, State = address.State,
                OfficeType = o.Type, IsRegistered = o.IsRegistered
            };
        }

        /// <summary>Sorts by the named OfficeSearchResult property (OfficeName when none matches).</summary>
        private static IEnumerable<OfficeSearchResult> Sort(IEnumerable<OfficeSearchResult> rows, string column, bool descending)
        {
            PropertyInfo property = typeof(OfficeSearchResult).GetProperties()
                .FirstOrDefault(p => string.Equals(p.Name, column, StringComparison.OrdinalIgnoreCase))
                ?? typeof(OfficeSearchResult).GetProperty("OfficeName");
            Func<OfficeSearchResult, object> key = r => property.GetValue(r, null);
            return descending ? rows.OrderByDescending(key, Database.SortComparer) : rows.OrderBy(key, Database.SortComparer);
        }

        public List<OfficeSearchResult> GetOfficeSearchResults(string filterValue, OfficeTypes officeType, bool? registered, int page, int resultsPerPage, string orderBy, string sortOrder, out int pageCount)
        {
            List<OfficeSearchResult> found = Db.Offices
                .Where(o => o.Type == officeType && (!registered.HasValue || o.IsRegistered == registered.Value))
                .Select(ToSearchResult)
                .Where(r => string.IsNullOrEmpty(filterValue) || Database.Contains(r.OfficeName, filterValue) || Database.Contains(r.ExternalId, filterValue) || Database.Contains(r.CompanyName, filterValue))
                .ToList();
            pageCount = Database.PageCount(found.Count, resultsPerPage);
            return Database.Page(Sort(found, orderBy, Database.Descending(sortOrder)), page, resultsPerPage);
        }

        public List<OfficeSearchResult> GetOfficeSearchResultsOfSameType(int officeID, int companyId, bool registered, OfficeTypes officeType, int page, int pageSize, GridView view, out int results)
        {
            List<OfficeSearchResult> found = Db.Offices
                .Where(o => o.Id != officeID && CompanyIdOf(o) == companyId && o.Type == officeType && o.IsRegistered == registered)
                .Select(ToSearchResult)
                .ToList();
            results = found.Count;
            string column = view == null ? null : view.Columns.Select(c => c.ColumnName).FirstOrDefault();
            return Database.Page(Sort(found, column, false), page, pageSize);
        }

        public List<OfficeBrief> GetOfficeBriefs(OfficeStateFilter stateFilter)
        {
            string rule = new SecurityDataAccess().GetRuleExpression("InteractiveLogin");
            return Db.Offices
                .Where(o => stateFilter == OfficeStateFilter.UNFILTERED
                    || (stateFilter == OfficeStateFilter.REGISTERED && o.IsRegistered)
                    || (stateFilter == OfficeStateFilter.COMPUTERIZED && !o.IsRegistered))
                .OrderBy(o => o.Name, StringComparer.OrdinalIgnoreCase)
                .Select(o => new OfficeBrief { OfficeId = o.Id, OfficeName = o.Name, QuantityOfficeUsers = GetUsersByOffice(o.Id, UserStatus.Active, rule).Count.ToString() })
                .ToList();
        }

        public string GetCompanyNameById(int companyId)
        {
            Company company = ReadCompany(companyId);
            return company == null ? null : company.Name;
        }

        public int GetCompanyIdByOfficeId(int officeId)
        {
            Office row = OfficeRow(officeId);
            return row == null ? 0 : CompanyIdOf(row);
        }

        public Office GetOfficeInfo(int officeId)
        {
            Office row = OfficeRow(officeId);
            return row == null ? null : ReadOffice(row);
        }

        public Office GetOfficeInfo(string username)
        {
            return GetOfficeInfo(UserDataAccess.OfficeIdOfUser(username));
        }

        public Company GetCompanyInfo(string username)
        {
            return ReadCompany(UserDataAccess.CompanyIdOfUser(username));
        }

        public object GetOfficeLogo(int officeId)
        {
            return PCMDataAccess.GetLogo(OfficeLogo, officeId);
        }

        public void SetOfficeLogo(int officeId, byte[] logo)
        {
            PCMDataAccess.SetLogo(OfficeLogo, officeId, logo);
        }

        public int GetOfficeIdByPersonId(int personId)
        {
            Database.OfficeContactRow contact = Db.OfficeContacts.FirstOrDefault(c => c.Person.Id == personId);
            if (contact != null)
            {
                return contact.OfficeId;
            }
            int officeId = UserDataAccess.OfficeIdOfPerson(personId);
            if (officeId == 0)
            {
                officeId = UserDataAccess.OfficeIdOfPatient(personId);
            }
            if (officeId != 0)
            {
                return officeId;
            }
            Database.PhysicianRow physician = Db.Physicians.FirstOrDefault(p => p.Id == personId);
            return physician == null ? 0 : physician.GroupPracticeId;
        }

        public int GetOfficeIdByName(int companyId, string officeName)
        {
            Office row = Db.Offices.FirstOrDefault(o => CompanyIdOf(o) == companyId && string.Equals(o.Name, officeName, StringComparison.OrdinalIgnoreCase));
            return row == null ? 0 : row.Id;
        }

        public bool IsOfficeExternalIDUnique(string externalID, OfficeTypes officeType, int companyID)
        {
            return FindByExternalId(externalID, officeType, companyID) == null;
        }

        private static Office FindByExternalId(string externalID, OfficeTypes officeType, int companyID)
        {
            return Db.Offices.FirstOrDefault(o => CompanyIdOf(o) == companyID && o.Type == officeType
                && string.Equals(o.ExternalId, externalID, StringComparison.OrdinalIgnoreCase));
        }

        public Guid GetOfficeGuidByExternalID(string externalID, OfficeTypes officeType, int companyID)
        {
            Office row = FindByExternalId(externalID, officeType, companyID);
            return row == null ? Guid.Empty : row.OfficeGuid;
        }

        public Guid GetOfficeGuidById(int officeID)
        {
            Office row = OfficeRow(officeID);
            return row == null ? Guid.Empty : row.OfficeGuid;
        }

        public int GetOfficeIDByGuid(Guid officeGuid)
        {
            Office row = Db.Offices.FirstOrDefault(o => o.OfficeGuid == officeGuid);
            return row == null ? 0 : row.Id;
        }

        public OfficeTypes GetOfficeTypeByID(int officeID)
        {
            Office row = OfficeRow(officeID);
            if (row == null)
            {
                throw new ArgumentException("No office has the id " + officeID + ".", "officeID");
            }
            return row.Type;
        }

        public IList<UserPersonProfile> GetUsersByOffice(int officeId, UserStatus userStatus, string ruleExpression)
        {
            return UserDataAccess.UsersOfOffice(officeId, userStatus, ruleExpression);
        }

        /// <summary>Inserts a copy of the office with a new id and GUID; returns the id.</summary>
        public int AddOffice(Office office)
        {
            Office row = ReadOffice(office);
            row.ParentCompany = new Company { Id = CompanyIdOf(office) };
            row.Id = Db.NextIdentity("Offices");
            row.OfficeGuid = Guid.NewGuid();
            row.IsRegistered = office.IsRegistered || office.ToBeRegistered;
            Db.Offices.Add(row);
            office.Id = row.Id;
            office.OfficeGuid = row.OfficeGuid;
            return row.Id;
        }

        /// <summary>Inserts a registered office of the detail's company; returns the id.</summary>
        public int AddOffice(OfficeDetail officeDetail)
        {
            Office office = new Office
            {
                Name = officeDetail.OfficeName, ExternalId = officeDetail.ExternalID, Type = officeDetail.OfficeType,
                IsRegistered = true, ParentCompany = new Company { Id = officeDetail.CompanyId },
                Address = officeDetail.Address, TimeZoneId = officeDetail.TimeZoneId
            };
            officeDetail.OfficeId = AddOffice(office);
            return officeDetail.OfficeId;
        }

        /// <summary>Replaces the office's row by a copy of the office, keeping its id, GUID and company.</summary>
        public void UpdateOffice(Office office)
        {
            int index = IndexOf(office.Id);
            Office old = Db.Offices[index];
            Office row = ReadOffice(office);
            row.OfficeGuid = old.OfficeGuid;
            row.ParentCompany = old.ParentCompany;
            Db.Offices[index] = row;
        }

        /// <summary>Replaces the office's row with the detail's name, External ID, address and time zone.</summary>
        public void UpdateOffice(OfficeDetail officeDetail)
        {
            Office row = ReadOffice(Db.Offices[IndexOf(officeDetail.OfficeId)]);
            row.Name = officeDetail.OfficeName;
            row.ExternalId = officeDetail.ExternalID;
            row.Address = officeDetail.Address ?? new Address();
            row.TimeZoneId = officeDetail.TimeZoneId;
            UpdateOffice(row);
        }

        private static int IndexOf(int officeId)
        {
            int index = Db.Offices.FindIndex(o => o.Id == officeId);
            if (index < 0)
            {
                throw new ArgumentException("No office has the id " + officeId + ".", "officeId");
            }
            return index;
        }

        /// <summary>Deletes the office row and its logos.</summary>
        public void RemoveOffice(int officeId)
        {
            Db.Offices.RemoveAll(o => o.Id == officeId);
            Db.Logos.RemoveAll(l => l.OwnerId == officeId && l.Kind != "CompanyPCM");
        }

        /// <summary>
        /// Inserts the office for its parent company (the company and its back-office account too
        /// when it has no id yet), marks the company's account wizard completed and keeps a copy
        /// of the person as the office's contact with the locale.
        /// </summary>
        public void IsertCoFromWizard(Person person, Office office, int LCID)
        {
            Company company = office.ParentCompany ?? new Company();
            if (company.Id == 0)
            {
                company.Id = Db.NextIdentity("Companies");
                Db.Companies.Add(CopyCompany(company));
                Db.CompanyAccounts.Add(new Database.CompanyAccountRow { CompanyId = company.Id, CompanyGuid = Guid.NewGuid(), Active = true });
            }
            int index = Db.Companies.FindIndex(c => c.Id == company.Id);
            if (index < 0)
            {
                throw new ArgumentException("No company has the id " + company.Id + ".", "office");
            }
            Company row = ReadCompany(company.Id);
            row.AccountWizardCompleted = true;
            Db.Companies[index] = row;
            office.ParentCompany = company;
            office.IsRegistered = true;
            AddOffice(office);
            if (person.Id == 0)
            {
                person.Id = Db.NextIdentity("Persons");
            }
            if (person.GUID == Guid.Empty)
            {
                person.GUID = Guid.NewGuid();
            }
            Db.OfficeContacts.Add(new Database.OfficeContactRow { Person = Database.Copy(person), OfficeId = office.Id, LCID = LCID });
        }

        public IList<EncoreTimeZone> GetTimeZones()
        {
            return Db.TimeZones.Select(CopyZone).ToList();
        }

        private static EncoreTimeZone CopyZone(EncoreTimeZone zone)
        {
            return zone == null ? null : new EncoreTimeZone { Id = zone.Id, Name = zone.Name, TimeZoneOffset = zone.TimeZoneOffset };
        }

        /// <summary>The time zone of the office; an office without one keeps UTC.</summary>
        internal static EncoreTimeZone ZoneOfOffice(int officeId)
        {
            Office row = OfficeRow(officeId);
            EncoreTimeZone zone = row == null ? null : Db.TimeZones.FirstOrDefault(z => z.Id == row.TimeZoneId);
            return CopyZone(zone ?? Db.TimeZones.First(z => z.Name == "UTC"));
        }

        public EncoreTimeZone GetTzOffsetByUser(string username)
        {
            return ZoneOfOffice(UserDataAccess.OfficeIdOfUser(username));
        }

        public EncoreTimeZone GetTzOffsetByPatient(int patientId)
        {
            return ZoneOfOffice(UserDataAccess.OfficeIdOfPatient(patientId));
        }
    }
}
