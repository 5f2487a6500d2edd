/*
 * Declares data access behind the MyDay dashboard. GetItemCounts fills the Count of nodes in a
 * tree the caller already holds. The list, detail and action members select items by a list of
 * MyDayNavItemType values, a Status and the user name. Acknowledge and delete act on one patient's
 * items.
 */
using System.Collections.Generic;
using Encore.BL.Interface.DataTransferObjects;
using Encore.DataContainers;
using Encore.DataContainers.Communications;

namespace Encore.DAL.Interface
{
    /// <summary>
    /// Data access for the MyDay dashboard: item counts of the navigation tree, its lists and actions.
    /// </summary>
    public interface IMyDayDataAccess
    {
        /// <summary>Sets the Count of every node from the user's MyDay items.</summary>
        void GetItemCounts(PatientSearchType searchType, string userName, ref IList<MyDayNavDataItem> dataSource, Status status);

        /// <summary>
        /// Paged and sorted by the caller's page, page size, order column and direction. The total
        /// before paging comes back through recordCount.
        /// </summary>
        IList<MyDayPatientInfo> GetPatientList(IList<MyDayNavItemType> itemTypes, PatientSearchType searchType, string userName, Status status, int page, int pageSize, string orderBy, string sortOrder, out int recordCount);

        /// <summary>
        /// Like GetPatientList, paged with an out total, and also takes a culture LCID.
        /// </summary>
        IList<MyDayCompanyItem> GetCompanyItems(IList<MyDayNavItemType> itemTypes, PatientSearchType searchType, string userName, Status status, int cultureLCID, int page, int pageSize, string orderBy, string sortOrder, out int recordCount);

        IList<MyDayItemDetailCount> GetDetailTotals(IList<MyDayNavItemType> itemTypes, Status status, string userName, int patientID);

        IList<Reminder> GetRemindersDetail(Status status, string userName, int patientID);

        IList<PatientNotification> GetNotificationsDetail(MyDayNavItemType navType, Status status, string userName, int patientID);

        /// <summary>
        /// Needs both the user name and a company id, as does DeleteByPatient, whereas the read
        /// members take only the user name.
        /// </summary>
        void AcknowledgeByPatient(IList<MyDayNavItemType> itemTypes, Status status, string userName, int companyId, int patientID);

        void DeleteByPatient(IList<MyDayNavItemType> itemTypes, Status status, string userName, int companyId, int patientID);
    }
}
