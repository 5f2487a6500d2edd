// Stands in for the SQL Server data tier (Encore.DAL.SQLServer): partner companies and offices,
// authorizations and registered mappings, on the Companies, Offices, Physicians, CompanyAccounts,
// Authorizations and Registered*Mappings tables of the in-memory database.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web.UI.WebControls;
using Encore.DAL.Interface.CoreServices;
using Encore.DataContainers;
using Encore.DataContainers.BusinessUnits;
using Encore.DataContainers.CoreServices;
using Encore.DataContainers.People;
using Encore.DataContainers.Security;

namespace Encore.DAL.SQLServer
{
    /// <summary>
    /// Partner (external) companies and offices are those of companies other than the signed-in
    /// user's; authorizations and mappings belong to the signed-in user's company.
    /// </summary>
    public class ExternalEntityDataAccess : IExternalEntityDataAccess
    {
        private static Database Db
        {
            get { return Database.Current; }
        }

        /// <summary>Other companies whose name contains the text, by name.</summary>
        public IList<CompanySearchResult> GetExternalCompanies(string searchText)
        {
            int own = Database.CurrentCompanyId;
            return Db.Companies.Where(c => c.Id != own && Database.Contains(c.Name, searchText))
                .OrderBy(c => c.Name, StringComparer.OrdinalIgnoreCase)
                .Select(c => new CompanySearchResult { Company = OfficeDataAccess.CopyCompany(c) }).ToList();
        }

        /// <summary>The id of the company with the GUID, or 0.</summary>
        public int GetExternalCompanyIdByGuid(Guid companyGuid)
        {
            return CompanyIdByGuid(companyGuid);
        }

        private static int CompanyIdByGuid(Guid companyGuid)
        {
            Database.CompanyAccountRow row = Db.CompanyAccounts.FirstOrDefault(a => a.CompanyGuid == companyGuid);
            return row == null ? 0 : row.CompanyId;
        }

        /// <summary>Registered offices of the type of other companies whose searched field contains the text, by name.</summary>
        public List<Office> GetExternalOfficesByFilter(OfficeTypes officeType, OfficeSearchType searchType, string searchText)
        {
            int own = Database.CurrentCompanyId;
            return Db.Offices
                .Where(o => o.Type == officeType && o.IsRegistered && OfficeDataAccess.CompanyIdOf(o) != own)
                .Where(o => Database.Contains(Field(o, searchType), searchText))
                .OrderBy(o => o.Name, StringComparer.OrdinalIgnoreCase)
                .Select(OfficeDataAccess.ReadOffice).ToList();
        }

        private static string Field(Office office, OfficeSearchType searchType)
        {
            Address address = office.Address ?? new Address();
            switch (searchType)
            {
                case OfficeSearchType.City: return address.City;
                case OfficeSearchType.State: return address.State;
                case OfficeSearchType.PostalCode: return address.PostalCode;
                default: return office.Name;
            }
        }

        /// <summary>The registered physicians of the company, by last and first name.</summary>
        public IList<Physician> GetExternalRegisteredPhysicians(int companyId)
        {
            return Db.Physicians.Where(p => p.CompanyId == companyId && p.IsRegistered)
                .OrderBy(p => p.LastName, StringComparer.OrdinalIgnoreCase).ThenBy(p => p.FirstName, StringComparer.OrdinalIgnoreCase)
                .Select(AppConfigDataAccess.ToPhysician).ToList();
        }

        /// <summary>The signed-in user's company's authorization of the office (active or not), or null.</summary>
        private static Database.AuthorizationRow Authorization(int companyId, int officeId)
        {
            int own = Database.CurrentCompanyId;
            return Db.Authorizations.FirstOrDefault(a => a.CompanyId == own && a.AuthorizedCompanyId == companyId && a.AuthorizedOfficeId == officeId);
        }

        private static Database.AuthorizationRow Authorization(Guid companyGuid, Guid officeGuid)
        {
            Office office = Db.Offices.FirstOrDefault(o => o.OfficeGuid == officeGuid);
            int companyId = CompanyIdByGuid(companyGuid);
            return office == null || companyId == 0 ? null : Authorization(companyId, office.Id);
        }

        /// <summary>Authorizes the office for the signed-in user's company at the access level (again, if it was deleted).</summary>
        public void InsertCompanyAuthorization(int authorizedCompanyId, int authorizedOfficeId, int accessLevelId)
        {
            Database.AuthorizationRow row = Authorization(authorizedCompanyId, authorizedOfficeId);
            if (row == null)
            {
                row = new Database.AuthorizationRow { CompanyId = Database.CurrentCompanyId, AuthorizedCompanyId = authorizedCompanyId, AuthorizedOfficeId = authorizedOfficeId };
                Db.Authorizations.Add(row);
            }
            row.AccessLevel = accessLevelId;
            row.Active = true;
        }

        /// <summary>Makes the authorization inactive; nothing for an unknown one.</summary>
        public void DeleteCompanyAuthorization(Guid companyGuid, Guid officeGuid)
        {
            Database.AuthorizationRow row = Authorization(companyGuid, officeGuid);
            if (row != null)
            {
                row.Active = false;
            }
        }

        public void UpdateAuthorizationAccessLevel(Guid companyGuid, Guid officeGuid, int accessLevel)
        {
            Database.AuthorizationRow row = Authorization(companyGuid, officeGuid);
            if (row != null)
            {
                row.AccessLevel = accessLevel;
            }
        }

        /// <summary>Every active authorization whose company or office name contains the text, by company and office name.</summary>
        public AuthorizationSearchResult SearchActiveAuthorizations(string searchText)
        {
            List<AuthorizedCompany> found = ActiveAuthorizations(searchText)
                .OrderBy(a => a.CompanyName, StringComparer.OrdinalIgnoreCase).ThenBy(a => a.OfficeName, StringComparer.OrdinalIgnoreCase).ToList();
            return new AuthorizationSearchResult { Authorizations = found, TotalRecords = found.Count };
        }

        /// <summary>
        /// The active authorizations matching the text, sorted by the named AuthorizedCompany
        /// property (case ignored) in the direction, and cut to the records recordStart to
        /// recordEnd (from 1, both included); TotalRecords counts every match.
        /// </summary>
        public AuthorizationSearchResult SearchActiveAuthorizations(string searchText, string orderbyField, SortDirection sortDirection, int recordStart, int recordEnd)
        {
            PropertyInfo field = typeof(AuthorizedCompany).GetProperty(orderbyField ?? string.Empty, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            if (field == null)
            {
                throw new ArgumentException("Authorizations cannot be sorted by " + orderbyField + ".", "orderbyField");
            }
            List<AuthorizedCompany> found = ActiveAuthorizations(searchText);
            IEnumerable<AuthorizedCompany> sorted = sortDirection == SortDirection.Descending
                ? found.OrderByDescending(a => field.GetValue(a, null), Database.SortComparer)
                : found.OrderBy(a => field.GetValue(a, null), Database.SortComparer);
            int start = Math.Max(recordStart, 1);
            List<AuthorizedCompany> window = sorted.Skip(start - 1).Take(Math.Max(recordEnd - start + 1, 0)).ToList();
            return new AuthorizationSearchResult { Authorizations = window, TotalRecords = found.Count };
        }

        private static List<AuthorizedCompany> ActiveAuthorizations(string searchText)
        {
            int own = Database.CurrentCompanyId;
            List<AuthorizedCompany> found = new List<AuthorizedCompany>();
            foreach (Database.AuthorizationRow row in Db.Authorizations.Where(a => a.CompanyId == own && a.Active))
            {
                Company company = Db.Companies.FirstOrDefault(c => c.Id == row.AuthorizedCompanyId);
                Office office = OfficeDataAccess.OfficeRow(row.AuthorizedOfficeId);
                Database.CompanyAccountRow account = Db.CompanyAccounts.FirstOrDefault(a => a.CompanyId == row.AuthorizedCompanyId);
                AuthorizedCompany item = new AuthorizedCompany
                {
                    CompanyId = row.AuthorizedCompanyId,
                    CompanyGuid = account == null ? Guid.Empty : account.CompanyGuid,
                    CompanyName = company == null ? null : company.Name,
                    OfficeId = row.AuthorizedOfficeId,
                    OfficeGuid = office == null ? Guid.Empty : office.OfficeGuid,
                    OfficeName = office == null ? null : office.Name,
                    AccessLevel = row.AccessLevel
                };
                if (Database.Contains(item.CompanyName, searchText) || Database.Contains(item.OfficeName, searchText))
                {
                    found.Add(item);
                }
            }
            return found;
        }

        public void InsertRegisteredPhysicianMapping(int physicianId)
        {
            AddMapping(Db.RegisteredPhysicianMappings, physicianId);
        }

        public void DeleteRegisteredPhysicianMapping(int physicianId)
        {
            int own = Database.CurrentCompanyId;
            Db.RegisteredPhysicianMappings.RemoveAll(m => m.CompanyId == own && m.MappedId == physicianId);
        }

        public void InsertRegisteredSleepLabMapping(int sleeplabId)
        {
            AddMapping(Db.RegisteredSleepLabMappings, sleeplabId);
        }

        public void DeleteRegisteredSleepLabMapping(int sleeplabId)
        {
            int own = Database.CurrentCompanyId;
            Db.RegisteredSleepLabMappings.RemoveAll(m => m.CompanyId == own && m.MappedId == sleeplabId);
        }

        /// <summary>Puts the registered entity on the signed-in user's company's list, once.</summary>
        private static void AddMapping(List<Database.MappingRow> table, int id)
        {
            int own = Database.CurrentCompanyId;
            if (!table.Any(m => m.CompanyId == own && m.MappedId == id))
            {
                table.Add(new Database.MappingRow { CompanyId = own, MappedId = id });
            }
        }
    }
}
