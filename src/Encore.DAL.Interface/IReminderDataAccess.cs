using System;
using System.Collections.Generic;
using Encore.DataContainers;
using Encore.DataContainers.Communications;

namespace Encore.DAL.Interface
{
    /// <summary>
    /// Data access for reminders, their sort and filter lists, and reminder groups with their templates.
    /// </summary>
    public interface IReminderDataAccess
    {
        /// <summary>The user's reminders matching the filter and criteria, one page of them, with the user's access level on each.</summary>
        IList<AccessLevelCarrier<Reminder>> GetRemindersByUser(string username, Status status, ReminderSearchFilters searchFilter, string searchCriteria, PatientSearchType searchType, int page, int resultsPerPage, string orderBy, string sortOrder, out int pageCount);

        /// <summary>The user's reminders due on or before the due date, when one is given.</summary>
        IList<AccessLevelCarrier<Reminder>> GetRemindersByUser(string username, Status statusFilter, DateTime? dueDate, PatientSearchType patientGroupFilter);

        IList<Reminder> GetRemindersByPatient(int patientId, Status status, int page, int resultsPerPage, string sortColumn, string sortDirection, out int pageCount);

        IList<Reminder> GetRemindersByPatient(int patientID, Status statusFilter, DateTime? dueDate);

        Reminder GetReminderById(int reminderId);

        void AddReminder(Reminder reminder);

        void CompleteMarkReminder(int reminderId);

        void DeleteMarkReminder(int reminderId);

        IList<string> GetReminderSortByList();

        string GetDefaultReminderSortBy();

        IList<string> GetReminderFilterByList();

        string GetDefaultReminderFilterBy();

        void InsertReminder(Reminder reminder);

        void InsertReminder(Reminder reminder, string userName, int companyId);

        void InsertReminders(IList<Reminder> reminders);

        void UpdateReminder(Reminder reminder);

        ReminderGroup GetReminderGroup(int reminderGroupID);

        void SaveReminderGroup(ReminderGroup reminderGroup);

        /// <summary>The number of default reminder groups of the signed-in user's company.</summary>
        int GetReminderGroupDefaultsCount();

        void DeleteReminderGroup(int reminderGroupID);

        IList<ReminderGroup> GetAllReminderGroupsAndTemplates();

        bool IsReminderGroupDefaultPresentForCompany();
    }
}
