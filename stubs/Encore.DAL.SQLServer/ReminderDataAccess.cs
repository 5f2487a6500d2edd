// Stands in for the SQL Server data tier (Encore.DAL.SQLServer): reminders, the reminder sort and
// filter lists, and reminder groups with their templates, on the tables of Database.Reminder.cs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Encore.DAL.Interface;
using Encore.DataContainers;
using Encore.DataContainers.Communications;
using Encore.DataContainers.People;
using Encore.DataContainers.Security;
using Encore.DI;

namespace Encore.DAL.SQLServer
{
    /// <summary>
    /// Reminders kept for users of a company, each read with its patient loaded through the
    /// patient data access; reminder groups of the signed-in user's company.
    /// </summary>
    public class ReminderDataAccess : IReminderDataAccess
    {
        private static Database Db
        {
            get { return Database.Current; }
        }

        #region Reminders
        /// <summary>
        /// The reminders kept for the user. AllActive keeps those neither completed nor deleted,
        /// and non-empty criteria keep those whose patient's last name starts with them; DueDate
        /// with criteria (a date) keeps those due on or before that date.
        /// </summary>
        public IList<AccessLevelCarrier<Reminder>> GetRemindersByUser(string username, Status status, ReminderSearchFilters searchFilter, string searchCriteria, PatientSearchType searchType, int page, int resultsPerPage, string orderBy, string sortOrder, out int pageCount)
        {
            IEnumerable<Database.ReminderRow> rows = RowsOfUser(username, status);
            bool hasCriteria = !String.IsNullOrEmpty(searchCriteria);
            if (searchFilter == ReminderSearchFilters.AllActive)
            {
                rows = rows.Where(r => !r.Completed && !r.Deleted);
            }
            else if (searchFilter == ReminderSearchFilters.DueDate && hasCriteria)
            {
                DateTime due = DateTime.Parse(searchCriteria, CultureInfo.CurrentCulture).Date;
                rows = rows.Where(r => r.DueDate.Date <= due);
            }
            List<AccessLevelCarrier<Reminder>> carriers = rows.Select(r => Carrier(r, username)).ToList();
            if (searchFilter == ReminderSearchFilters.AllActive && hasCriteria && searchType == PatientSearchType.LastName)
            {
                carriers = carriers.Where(c => (c.Carried.Patient.AssociatedPerson.LastName ?? String.Empty)
                    .StartsWith(searchCriteria, StringComparison.OrdinalIgnoreCase)).ToList();
            }
            pageCount = Database.PageCount(carriers.Count, resultsPerPage);
            return Database.Page(Sort(carriers, c => c.Carried, orderBy, sortOrder), page, resultsPerPage);
        }

        /// <summary>
        /// The reminders kept for the user that are due on or before the due date, when one is
        /// given. PatientSearchType holds no patient-group value, so the group filter passes every reminder.
        /// </summary>
        public IList<AccessLevelCarrier<Reminder>> GetRemindersByUser(string username, Status statusFilter, DateTime? dueDate, PatientSearchType patientGroupFilter)
        {
            return DueBy(RowsOfUser(username, statusFilter), dueDate)
                .OrderBy(r => r.DueDate).ThenBy(r => r.ReminderId)
                .Select(r => Carrier(r, username)).ToList();
        }

        public IList<Reminder> GetRemindersByPatient(int patientId, Status status, int page, int resultsPerPage, string sortColumn, string sortDirection, out int pageCount)
        {
            List<Reminder> reminders = RowsOfPatient(patientId, status).Select(r => Read(r, r.UserName)).ToList();
            pageCount = Database.PageCount(reminders.Count, resultsPerPage);
            return Database.Page(Sort(reminders, r => r, sortColumn, sortDirection), page, resultsPerPage);
        }

        public IList<Reminder> GetRemindersByPatient(int patientID, Status statusFilter, DateTime? dueDate)
        {
            return DueBy(RowsOfPatient(patientID, statusFilter), dueDate)
                .OrderBy(r => r.DueDate).ThenBy(r => r.ReminderId)
                .Select(r => Read(r, r.UserName)).ToList();
        }

        public Reminder GetReminderById(int reminderId)
        {
            Database.ReminderRow row = Db.Reminders.FirstOrDefault(r => r.ReminderId == reminderId);
            return row == null ? null : Read(row, row.UserName);
        }

        /// <summary>Inserts the reminder for the signed-in user and company.</summary>
        public void AddReminder(Reminder reminder)
        {
            InsertReminder(reminder);
        }

        /// <summary>Inserts the reminder for the signed-in user and company.</summary>
        public void InsertReminder(Reminder reminder)
        {
            EncoreIdentity identity = Database.CurrentIdentity;
            InsertReminder(reminder, identity == null ? null : identity.Name, Database.CurrentCompanyId);
        }

        /// <summary>Inserts the reminder for the user and company, setting its ReminderId.</summary>
        public void InsertReminder(Reminder reminder, string userName, int companyId)
        {
            Database.ReminderRow row = new Database.ReminderRow
            {
                ReminderId = Db.NextIdentity("Reminders"),
                ReminderGuid = Guid.NewGuid(),
                UserName = userName,
                CompanyId = companyId
            };
            Fill(row, reminder);
            Db.Reminders.Add(row);
            reminder.ReminderId = row.ReminderId;
        }

        /// <summary>Inserts each reminder for the signed-in user and company.</summary>
        public void InsertReminders(IList<Reminder> reminders)
        {
            foreach (Reminder reminder in reminders)
            {
                InsertReminder(reminder);
            }
        }

        /// <summary>Writes the reminder's patient, due date, text and marks to its row.</summary>
        public void UpdateReminder(Reminder reminder)
        {
            Change(reminder.ReminderId, row => Fill(row, reminder));
        }

        public void CompleteMarkReminder(int reminderId)
        {
            Change(reminderId, row => row.Completed = true);
        }

        public void DeleteMarkReminder(int reminderId)
        {
            Change(reminderId, row => row.Deleted = true);
        }
        #endregion

        #region Lists
        public IList<string> GetReminderSortByList()
        {
            return ListValues(Database.ReminderListRow.SortBy);
        }

        public string GetDefaultReminderSortBy()
        {
            return DefaultValue(Database.ReminderListRow.SortBy);
        }

        public IList<string> GetReminderFilterByList()
        {
            return ListValues(Database.ReminderListRow.FilterBy);
        }

        public string GetDefaultReminderFilterBy()
        {
            return DefaultValue(Database.ReminderListRow.FilterBy);
        }
        #endregion

        #region Reminder groups
        public ReminderGroup GetReminderGroup(int reminderGroupID)
        {
            Database.ReminderGroupRow row = Db.ReminderGroups.FirstOrDefault(g => g.ReminderGroupID == reminderGroupID);
            return row == null ? null : Db.ReadReminderGroup(row);
        }

        /// <summary>
        /// Inserts a new group (ReminderGroupID 0) for its company, the signed-in user's when it
        /// names none, or updates the stored one; either way the group's templates replace the
        /// stored ones. The new ids are set on the group and its templates.
        /// </summary>
        public void SaveReminderGroup(ReminderGroup reminderGroup)
        {
            int index = Db.ReminderGroups.FindIndex(g => g.ReminderGroupID == reminderGroup.ReminderGroupID);
            Database.ReminderGroupRow row;
            if (reminderGroup.ReminderGroupID == 0 || index < 0)
            {
                row = new Database.ReminderGroupRow { ReminderGroupID = Db.NextIdentity("ReminderGroups") };
                row.CompanyId = reminderGroup.CompanyId != 0 ? reminderGroup.CompanyId : Database.CurrentCompanyId;
                Db.ReminderGroups.Add(row);
                index = Db.ReminderGroups.Count - 1;
            }
            row = Database.Copy(Db.ReminderGroups[index]);
            row.Name = reminderGroup.Name;
            row.IsDefault = reminderGroup.IsDefault;
            Db.ReminderGroups[index] = row;
            reminderGroup.ReminderGroupID = row.ReminderGroupID;
            reminderGroup.CompanyId = row.CompanyId;

            Db.ReminderTemplates.RemoveAll(t => t.ReminderGroupID == row.ReminderGroupID);
            foreach (ReminderTemplate template in reminderGroup.ReminderTemplates)
            {
                if (template.ReminderTemplateID == 0)
                {
                    template.ReminderTemplateID = Db.NextIdentity("ReminderTemplates");
                }
                Db.ReminderTemplates.Add(new Database.ReminderTemplateRow
                {
                    ReminderTemplateID = template.ReminderTemplateID,
                    ReminderGroupID = row.ReminderGroupID,
                    Text = template.Text,
                    Interval = template.Interval,
                    IntervalType = template.IntervalType
                });
            }
        }

        /// <summary>The number of default reminder groups of the signed-in user's company.</summary>
        public int GetReminderGroupDefaultsCount()
        {
            int companyId = Database.CurrentCompanyId;
            return Db.ReminderGroups.Count(g => g.CompanyId == companyId && g.IsDefault);
        }

        /// <summary>Deletes the group and its templates.</summary>
        public void DeleteReminderGroup(int reminderGroupID)
        {
            Db.ReminderTemplates.RemoveAll(t => t.ReminderGroupID == reminderGroupID);
            Db.ReminderGroups.RemoveAll(g => g.ReminderGroupID == reminderGroupID);
        }

        /// <summary>Every reminder group of the signed-in user's company with its templates.</summary>
        public IList<ReminderGroup> GetAllReminderGroupsAndTemplates()
        {
            return Db.ReadReminderGroups(Database.CurrentCompanyId);
        }

        public bool IsReminderGroupDefaultPresentForCompany()
        {
            return GetReminderGroupDefaultsCount() > 0;
        }
        #endregion

        #region Helpers
        /// <summary>The rows kept for the user; Status has no value but All, which passes every row.</summary>
        private static IEnumerable<Database.ReminderRow> RowsOfUser(string username, Status status)
        {
            return Db.Reminders.Where(r => String.Equals(r.UserName, username, StringComparison.OrdinalIgnoreCase)).ToList();
        }

        private static IEnumerable<Database.ReminderRow> RowsOfPatient(int patientId, Status status)
        {
            return Db.Reminders.Where(r => r.PatientId == patientId).ToList();
        }

        private static IEnumerable<Database.ReminderRow> DueBy(IEnumerable<Database.ReminderRow> rows, DateTime? dueDate)
        {
            return dueDate.HasValue ? rows.Where(r => r.DueDate.Date <= dueDate.Value.Date) : rows;
        }

        private static void Fill(Database.ReminderRow row, Reminder reminder)
        {
            row.PatientId = reminder.Patient == null ? 0 : reminder.Patient.PatientID;
            row.DueDate = reminder.DueDate;
            row.ReminderText = reminder.ReminderText;
            row.Completed = reminder.Completed;
            row.Deleted = reminder.Deleted;
        }

        /// <summary>Replaces the reminder's row by a changed copy; an unknown id changes nothing.</summary>
        private static void Change(int reminderId, Action<Database.ReminderRow> change)
        {
            int index = Db.Reminders.FindIndex(r => r.ReminderId == reminderId);
            if (index >= 0)
            {
                Database.ReminderRow row = Database.Copy(Db.Reminders[index]);
                change(row);
                Db.Reminders[index] = row;
            }
        }

        private static IPatientDataAccess Patients()
        {
            return (IPatientDataAccess)DIContext.GetObject("PatientDataAccess");
        }

        /// <summary>The reminder of a row with its patient loaded as the user sees it.</summary>
        internal static Reminder Read(Database.ReminderRow row, string userName)
        {
            Patient patient = Patients().GetPatientDetail(row.PatientId, userName) ?? new Patient { PatientID = row.PatientId };
            return new Reminder
            {
                ReminderId = row.ReminderId,
                Patient = patient,
                PatientUUID = patient.CompanyPatientId,
                DueDate = row.DueDate,
                ReminderText = row.ReminderText,
                Completed = row.Completed,
                Deleted = row.Deleted
            };
        }

        private static AccessLevelCarrier<Reminder> Carrier(Database.ReminderRow row, string username)
        {
            return new AccessLevelCarrier<Reminder>(Read(row, username), Patients().GetUserAccessLevelByPatientID(username, row.PatientId));
        }

        private static string FullName(Reminder reminder)
        {
            Person person = reminder.Patient.AssociatedPerson;
            return person == null ? String.Empty : person.LastName + ", " + person.FirstName;
        }

        /// <summary>
        /// Sorts by DueDate, FullName, PatientID or ReminderText (descending for an order starting
        /// with "desc"); any other column keeps the order of the reminders' ids.
        /// </summary>
        private static List<T> Sort<T>(List<T> items, Func<T, Reminder> reminderOf, string column, string direction)
        {
            Func<T, object> key;
            switch (column)
            {
                case "DueDate": key = i => reminderOf(i).DueDate; break;
                case "FullName": key = i => FullName(reminderOf(i)); break;
                case "PatientID": key = i => reminderOf(i).PatientUUID ?? String.Empty; break;
                case "ReminderText": key = i => reminderOf(i).ReminderText ?? String.Empty; break;
                default: key = i => reminderOf(i).ReminderId; break;
            }
            return SortBy(items, key, direction, i => reminderOf(i).ReminderId);
        }

        /// <summary>Sorts by the key (strings ignoring case), descending for a direction starting with "desc", ties by the id.</summary>
        internal static List<T> SortBy<T>(List<T> rows, Func<T, object> key, string direction, Func<T, int> id)
        {
            IOrderedEnumerable<T> sorted = Database.Descending(direction)
                ? rows.OrderByDescending(key, Database.SortComparer)
                : rows.OrderBy(key, Database.SortComparer);
            return sorted.ThenBy(id).ToList();
        }

        private static IList<string> ListValues(string listName)
        {
            return Db.ReminderLists.Where(l => l.ListName == listName).Select(l => l.Value).ToList();
        }

        private static string DefaultValue(string listName)
        {
            return Db.ReminderLists.Where(l => l.ListName == listName && l.IsDefault).Select(l => l.Value).FirstOrDefault();
        }
        #endregion
    }
}
