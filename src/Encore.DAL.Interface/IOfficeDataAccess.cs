using System;
using System.Collections.Generic;
using Encore.DataContainers;
using Encore.DataContainers.BusinessUnits;
using Encore.DataContainers.People;
using Encore.DataContainers.Settings;

namespace Encore.DAL.Interface
{
    /// <summary>
    /// Data access for offices and their companies, users, logos and time zones.
    /// </summary>
    public interface IOfficeDataAccess
    {
        List<Office> GetAllOffices();

        List<Office> GetAllOffices(int companyId);

        List<Office> GetAllOffices(OfficeTypes officeType);

        List<Office> GetAllOffices(int companyId, OfficeTypes officeType);

        /// <summary>The company's offices of a type, narrowed to one office and to a registration state when those are given.</summary>
        List<OfficeBase> GetAllOfficesBaseInfo(int companyId, int? officeId, OfficeTypes officeType, bool? registered);

        /// <summary>Offices of a type whose name or external ID contains the filter value, sorted and paged; pageCount is the number of pages.</summary>
        List<OfficeSearchResult> GetOfficeSearchResults(string filterValue, OfficeTypes officeType, bool? registered, int page, int resultsPerPage, string orderBy, string sortOrder, out int pageCount);

        /// <summary>The company's other offices of the same type and registration state, sorted by the view's first column and paged; results is the total count.</summary>
        List<OfficeSearchResult> GetOfficeSearchResultsOfSameType(int officeID, int companyId, bool registered, OfficeTypes officeType, int page, int pageSize, GridView view, out int results);

        List<OfficeBrief> GetOfficeBriefs(OfficeStateFilter stateFilter);

        string GetCompanyNameById(int companyId);

        int GetCompanyIdByOfficeId(int officeId);

        Office GetOfficeInfo(int officeId);

        /// <summary>The office of the user with this user name.</summary>
        Office GetOfficeInfo(string username);

        /// <summary>The company of the user with this user name.</summary>
        Company GetCompanyInfo(string username);

        /// <summary>The stored logo bytes, or null.</summary>
        object GetOfficeLogo(int officeId);

        void SetOfficeLogo(int officeId, byte[] logo);

        int GetOfficeIdByPersonId(int personId);

        /// <summary>The id of the company's office with this name, or 0.</summary>
        int GetOfficeIdByName(int companyId, string officeName);

        bool IsOfficeExternalIDUnique(string externalID, OfficeTypes officeType, int companyID);

        Guid GetOfficeGuidByExternalID(string externalID, OfficeTypes officeType, int companyID);

        Guid GetOfficeGuidById(int officeID);

        int GetOfficeIDByGuid(Guid officeGuid);

        OfficeTypes GetOfficeTypeByID(int officeID);

        /// <summary>The office's users of a status (ANY for all) that pass the rule expression.</summary>
        IList<UserPersonProfile> GetUsersByOffice(int officeId, UserStatus userStatus, string ruleExpression);

        int AddOffice(Office office);

        int AddOffice(OfficeDetail officeDetail);

        void UpdateOffice(Office office);

        void UpdateOffice(OfficeDetail officeDetail);

        void RemoveOffice(int officeId);

        /// <summary>Inserts the office (and its company when new) with the person as its administrator.</summary>
        void IsertCoFromWizard(Person person, Office office, int LCID);

        IList<EncoreTimeZone> GetTimeZones();

        EncoreTimeZone GetTzOffsetByUser(string username);

        EncoreTimeZone GetTzOffsetByPatient(int patientId);
    }
}
