using System.Collections.Generic;
using Encore.DataContainers;
using Encore.DataContainers.BusinessUnits;
using Encore.DataContainers.Communications;
using Encore.DataContainers.People;

namespace Encore.DAL.Interface
{
    /// <summary>
    /// Data access for the drop-down lists and the user-maintained lists.
    /// </summary>
    public interface IListDataAccess
    {
        IList<GenericListItem> GetContactTypeList();

        IList<GenericListItem> GetContactReasonList();

        IList<GenericListItem> GetInsuranceProviders();

        IList<GenericListItem> GetClinicians();

        IList<GenericListItem> GetPhysicians();

        IList<GenericListItem> GetPhysicians(int companyId);

        IList<GenericListItem> GetGenderList();

        IList<GenericListItem> GetMaritalStatusList();

        /// <summary>The patients the user may see.</summary>
        IList<GenericListItem> GetPatientsByUser(int uid);

        List<GenericListItem> GetSleepLabs();

        /// <summary>The physicians of the company of the user with this user name.</summary>
        IList<Physician> GetAllPhysiciansForCompanyList(string username);

        List<Physician> GetCompletePhysicians();

        List<Office> GetCompleteSleepLabs();

        IList<ReminderGroup> GetReminderGroupsByCompany(int companyId);

        /// <summary>Saves a list item's value, External ID and sort order to the list of the given type.</summary>
        void SetListItem(EncoreListItem item, ListTypes listType);
    }
}
