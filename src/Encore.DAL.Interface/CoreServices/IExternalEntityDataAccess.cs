/*
 * Declares the data access for partner companies and offices, the authorizations granted to them,
 * and the registered physician and sleep-lab mappings. Authorizations are created by integer
 * company and office ids but changed or deleted by company and office GUIDs. Search comes in two
 * forms: plain, or with sort field, direction and record range.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using Encore.DataContainers;
using Encore.DataContainers.BusinessUnits;
using Encore.DataContainers.CoreServices;
using Encore.DataContainers.People;

namespace Encore.DAL.Interface.CoreServices
{
    /// <summary>
    /// Data access for partner companies and offices, the authorizations the principal's company
    /// grants them, and the registered physician and sleep-lab mappings.
    /// </summary>
    public interface IExternalEntityDataAccess
    {
        IList<CompanySearchResult> GetExternalCompanies(string searchText);

        int GetExternalCompanyIdByGuid(Guid companyGuid);

        List<Office> GetExternalOfficesByFilter(OfficeTypes officeType, OfficeSearchType searchType, string searchText);

        IList<Physician> GetExternalRegisteredPhysicians(int companyId);

        /// <summary>
        /// Created from integer ids plus an access level id. The delete and update members below
        /// identify the same authorization by company and office GUIDs instead.
        /// </summary>
        void InsertCompanyAuthorization(int authorizedCompanyId, int authorizedOfficeId, int accessLevelId);

        void DeleteCompanyAuthorization(Guid companyGuid, Guid officeGuid);

        void UpdateAuthorizationAccessLevel(Guid companyGuid, Guid officeGuid, int accessLevel);

        AuthorizationSearchResult SearchActiveAuthorizations(string searchText);

        /// <summary>
        /// Same search with ordering by field and SortDirection, limited to the records from
        /// recordStart to recordEnd.
        /// </summary>
        AuthorizationSearchResult SearchActiveAuthorizations(string searchText, string orderbyField, SortDirection sortDirection, int recordStart, int recordEnd);

        /// <summary>
        /// Mappings are added and removed by the physician's or sleep lab's integer id alone.
        /// </summary>
        void InsertRegisteredPhysicianMapping(int physicianId);

        void DeleteRegisteredPhysicianMapping(int physicianId);

        void InsertRegisteredSleepLabMapping(int sleeplabId);

        void DeleteRegisteredSleepLabMapping(int sleeplabId);
    }
}
