using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using Encore.BL.Infrastructure;
using Encore.BL.Validation.Interface;
using Encore.DAL.Interface;
using Encore.DataContainers;
using Encore.DataContainers.Communications;
using Encore.DataContainers.Security;
using Encore.DI;
using Encore.Exception;
using Encore.Utilities;
using Encore.Validation;
using Microsoft.Practices.EnterpriseLibrary.Validation;

namespace Encore.BL
{
    /// <summary>
    /// This class represents the reminders
    /// use cases.  It handles all calls dealing with
    /// reminders.
    /// </summary>
    public class ReminderFacade
    {
        private IReminderDataAccess rda;
        /// <summary>
        /// Resolved from the DI container when the object is built, so a missing
        /// "ReminderValidator" entry fails at construction inside Factory.
        /// </summary>
        private IReminderValidator _reminderValidator = (IReminderValidator)DIContext.GetObject("ReminderValidator");

        /// <summary>
        /// Constructor, it has been made private, use factory method
        /// to build object
        /// </summary>
        private ReminderFacade(IReminderDataAccess rda)
        {
            this.rda = rda;
        }

        /// <summary>
        /// Used to return a ReminderFacade.  
        /// The DI file will create an IReminderDataAccess
        /// which is used by the construct to create the 
        /// facade.
        /// </summary>
        [SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", MessageId = "Encore.Exception.DataAccessException.#ctor(System.String,System.Exception)")]
        public static ReminderFacade Factory()
        {
            ReminderFacade rf = null;
            try
            {
                IReminderDataAccess rda = (IReminderDataAccess)DIContext.GetObject("ReminderDataAccess");
                rf = new ReminderFacade(rda);
            }
            catch (System.Exception ex)
            {
                // Any failure building the data access object, including from the DI container, is
                // rethrown as a DataAccessException with the original as the inner exception.
                throw new DataAccessException("ReminderFacade::Factory could not connect to database", ex);
            }

            return rf;
        }

        #region RetrieveReminderBySearchType
        /// <summary>
        /// Retrieve a list of reminders for the user that match the criteria. 
        /// </summary>
        public IList<AccessLevelCarrier<Reminder>> GetRemindersByUser(string username, Status status, PatientSearchType searchType)
        {
            int pageCount = 0;
            // A page size of Int32.MaxValue on page 1 returns every matching reminder in one page;
            // the page count it yields is discarded.
            return rda.GetRemindersByUser(username, status, ReminderSearchFilters.DueDate, string.Empty, searchType, 1, Int32.MaxValue, "None", "None", out pageCount);
        }

        /// <summary>
        /// Returns a list of reminders in the specified page window.
        /// </summary>
        public IList<AccessLevelCarrier<Reminder>> GetRemindersByUser(string username, Status status, ReminderSearchFilters searchFilter, string searchCriteria, PatientSearchType searchType, int page, int resultsPerPage, string orderBy, string sortOrder, out int pageCount)
        {
            return rda.GetRemindersByUser(username, status, searchFilter, searchCriteria, searchType, page, resultsPerPage, orderBy, sortOrder, out pageCount);
        }

        /// <summary>
        /// Returns a list of reminders for the user filtered by status,
        /// due date and patient group.
        /// </summary>
        public IList<AccessLevelCarrier<Reminder>> GetRemindersByUser(string username, Status statusFilter, DateTime? dueDate, PatientSearchType patientGroupFilter)
        {
            return rda.GetRemindersByUser(username, statusFilter, dueDate, patientGroupFilter);
        }

        /// <summary>
        /// Used to search for reminders based on a patient.
        /// </summary>
        public IList<Reminder> GetRemindersByPatient(int patientId, Status status)
        {
            int pageCount = 0;
            // Same single-page form as above, sorted ascending by full name.
            return GetRemindersByPatient(patientId, status, 1, Int32.MaxValue, "FullName", "Ascending", out pageCount);
        }

        /// <summary>
        /// Returns a list of reminders associated with the passed in patient. 
        /// </summary>
        public IList<Reminder> GetRemindersByPatient(int patientId, Status status, int page, int resultsPerPage, string sortColumn, string sortDirection, out int pageCount)
        {
            return rda.GetRemindersByPatient(patientId, status, page, resultsPerPage, sortColumn, sortDirection, out pageCount);
        }

        /// <summary>
        /// Returns the reminders of a patient filtered by status and due date.
        /// </summary>
        public IList<Reminder> GetRemindersByPatient(int patientID, Status statusFilter, DateTime? dueDate)
        {
            return rda.GetRemindersByPatient(patientID, statusFilter, dueDate); 
        }

        /// <summary>
        /// Returns the reminder with the given id.
        /// </summary>
        public Reminder GetReminderById(int reminderId)
        {
            return rda.GetReminderById(reminderId);
        }
        #endregion

        #region Save
        /// <summary>
        /// Adds a reminder.
        /// </summary>
        public void AddReminder(Reminder reminder)
        {
            ArgumentValidation.CheckForNullReference(reminder, "reminder");
            rda.AddReminder(reminder);
        }

        /// <summary>
        /// Set the completed state of a reminder.
        /// </summary>
        public void CompleteReminders(IList<int> ids)
        {
            ArgumentValidation.CheckForNullReference(ids, "ids");
            // Ids are handled one at a time with no transaction here, so a failure part-way leaves
            // the earlier ids already marked completed. An empty list does nothing.
            foreach (int id in ids)
            {
                rda.CompleteMarkReminder(id);
            }
        }
        #endregion

        #region Delete
        /// <summary>
        /// Delete a reminder
        /// </summary>
        public void DeleteReminders(IList<int> ids)
        {
            ArgumentValidation.CheckForNullReference(ids, "ids");
            // As with completion, each id is marked deleted on its own call; a failure stops the
            // loop with earlier ids already marked.
            foreach (int id in ids)
            {
                rda.DeleteMarkReminder(id);
            }
        }
        #endregion

        #region ReminderSortByList
        /// <summary>
        /// Get the reminder sort by list. 
        /// This list is used to populate the 'Sort By' dropdown list on the UI.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        public IList<string> GetReminderSortByList()
        {
            return rda.GetReminderSortByList();
        }
        #endregion

        #region DefaultReminderSortBy
        /// <summary>
        /// Get the default reminder sort by sting. 
        /// The string will be used to default the 'Sort By' dropdown list on the UI.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        public string GetDefaultReminderSortBy()
        {
            return rda.GetDefaultReminderSortBy();
        }
        #endregion

        #region ReminderFilterByList
        /// <summary>
        /// Get the reminder filter by list. 
        /// This list is used to populate the 'Filter By' dropdown list on the UI.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        public IList<string> GetReminderFilterByList()
        {
            return rda.GetReminderFilterByList();
        }
        #endregion

        #region DefaultReminderFilterBy
        /// <summary>
        /// Get the default reminder filter by sting. 
        /// The string will be used to default the 'Filter By' dropdown list on the UI.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        public string GetDefaultReminderFilterBy()
        {
            return rda.GetDefaultReminderFilterBy();
        }
        #endregion

        #region InsertReminder
        /// <summary>
        /// Inserts a passed in reminder
        /// </summary>
        public void InsertReminder(Reminder reminder)
        {
            rda.InsertReminder(reminder);
        }

        /// <summary>
        /// Inserts a passed in reminder
        /// </summary>
        public void InsertReminder(Reminder reminder, string userName, int companyId)
        {
            rda.InsertReminder(reminder, userName, companyId);
        }

        /// <summary>
        /// Filters the reminders in the collection, return list of reminders matching the given access level type.
        /// </summary>
        public static IList<Reminder> FilterRemindersWithAccessLevels(IList<AccessLevelCarrier<Reminder>> remsWAccessLevels, AccessLevelTypes accessType)
        {
            IList<Reminder> reminders = new List<Reminder>();

            foreach (AccessLevelCarrier<Reminder> rem in remsWAccessLevels)
            {
                // Only entries whose access level equals accessType exactly are kept; the returned
                // list is new and may be empty, and a null input list throws.
                if (rem.AccessLevel == accessType) reminders.Add(rem.Carried);
            }

            return reminders;
        }

        /// <summary>
        /// A function that converts a list of reminders 
        /// to a datatable that can be serialized with the datagrid.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        public static DataTable ConvertReminderListToDataTable(IList<Reminder> reminderList, string fullNameFormat)
        {
            // The column names are the keys the grid binds to, so renaming one here needs the same
            // change wherever the table is consumed.
            DataTable dt = new DataTable();
            dt.Columns.Add("ReminderID", typeof(System.Int32));
            dt.Columns.Add("PatientGuid", typeof(System.Guid));
            dt.Columns.Add("FullName", typeof(System.String));
            dt.Columns.Add("PatientID", typeof(System.String));
            dt.Columns.Add("DueDate", typeof(System.DateTime));
            dt.Columns.Add("ReminderText", typeof(System.String));
            dt.Columns.Add("Clinician", typeof(System.String));
            dt.Columns.Add("SleepDoctor", typeof(System.String));
            dt.Columns.Add("SleepLab", typeof(System.String));
            dt.Columns.Add("PatientHomePhone", typeof(System.String));
            dt.Columns.Add("Completed", typeof(System.Boolean));
            dt.Columns.Add("Deleted", typeof(System.Boolean));
            dt.Columns.Add("ReminderStatus", typeof(System.String));
            DataRow dr;

            foreach (Reminder reminder in reminderList)
            {
                dr = dt.NewRow();
                dr["ReminderID"] = reminder.ReminderId;
                // Every reminder must carry a loaded patient with its person, primary clinician,
                // sleep doctor and sleep lab; each of these is dereferenced without a check.
                dr["PatientGuid"] = reminder.Patient.GUID;
                dr["FullName"] = reminder.Patient.AssociatedPerson.GetFullName(fullNameFormat);
                dr["PatientID"] = reminder.PatientUUID;
                dr["DueDate"] = reminder.DueDate;
                dr["ReminderText"] = reminder.ReminderText;
                dr["Clinician"] = reminder.Patient.PrimaryClinician.AssociatedPerson.GetFullName(fullNameFormat);
                dr["SleepDoctor"] = reminder.Patient.SleepDoc.AssociatedPerson.GetFullName(fullNameFormat);
                dr["SleepLab"] = reminder.Patient.SleepLab.Name;
                dr["PatientHomePhone"] = reminder.Patient.AssociatedPerson.ContactMethods.GetValue(ContactMethodTypes.PhoneHome);
                dr["Completed"] = reminder.Completed;
                dr["Deleted"] = reminder.Deleted;

                // Completed wins over Deleted: a reminder flagged both completed and deleted is
                // shown with the Completed status, and Pending is shown only when neither flag is
                // set.
                if (reminder.Completed)
                {
                    dr["ReminderStatus"] = Utility.ConvertEnumToString(ReminderStatus.Completed);
                }
                else
                {
                    if (reminder.Deleted)
                    {
                        dr["ReminderStatus"] = Utility.ConvertEnumToString(ReminderStatus.Deleted);
                    }
                    else
                    {
                        dr["ReminderStatus"] = Utility.ConvertEnumToString(ReminderStatus.Pending);
                    }
                }

                dt.Rows.Add(dr);
            }

            return dt;
        }
        #endregion

        #region Validation
        public ValidationResults Save(Reminder reminder)
        {
            // The reminder is validated before anything is changed, so an invalid reminder keeps
            // its due date with the time part and is never inserted.
            ValidationResults results = _reminderValidator.Validate(reminder);

            if (results.IsValid)
            {
                // Only the date part is stored, so a due date entered with a time, e.g. 14:30 on a
                // given day, is saved as midnight of that day and compares by day against other
                // reminders.
                reminder.DueDate = reminder.DueDate.Date;
                InsertReminder(reminder);
            }

            return results;
        }

        public ValidationResults UpdateReminder(Reminder reminder)
        {
            ValidationResults results = _reminderValidator.Validate(reminder);

            //Backdated reminders are allowed but will have a info message.  Info messages should not invalidate the save
            if (results.IsValid || (results.Count() == 1 && results.ElementAt(0).Key == "ReminderDataVR_ReminderDueDateInvalid"))
            {
                // The results are replaced with an empty set so the caller sees a valid outcome
                // even when the backdated due-date message was present; that message is therefore
                // never returned once the update is written.
                results = new ValidationResults();
                rda.UpdateReminder(reminder);
            }

            return results;
        }
        #endregion
        #region ReminderGroup
        /// <summary>
        /// Returns a reminderGroup along with template items for the passed in ReminderGroup id.
        /// </summary>
        /// <param name="reminderGroupID">
        /// An integer representing the reminder group id
        /// </param>
        /// <returns>
        /// A reminder group
        /// </returns>
        public ReminderGroup GetReminderGroup(int reminderGroupID)
        {
            return rda.GetReminderGroup(reminderGroupID);
        }

        /// <summary>
        /// Saves a passed in reminder group.
        /// </summary>
        /// <param name="reminderGroup">
        /// A reminder group to save.
        /// </param>
        public void SaveReminderGroup(ReminderGroup reminderGroup)
        {
            rda.SaveReminderGroup(reminderGroup);
        }

        /// <summary>
        /// Gets the count of reminder group defaults for the logged in users company.
        /// </summary>
        public int GetPatientReminderGroupsByCompany()
        {
#pragma warning disable 219
            // The identity is read but never used; the count comes from the data layer alone.
            var identity = System.Threading.Thread.CurrentPrincipal.Identity;
#pragma warning restore 219
            return rda.GetReminderGroupDefaultsCount();
        }

        /// <summary>
        /// Deletes a reminder group based on the id
        /// </summary>
        /// <param name="reminderGroupID">
        /// An integer representing the reminder group
        /// being deleted.
        /// </param>
        public void DeleteReminderGroup(int reminderGroupID)
        {
            rda.DeleteReminderGroup(reminderGroupID);
        }

        /// <summary>
        /// Gets the all(default and alternatives)  reminder 
        /// groups and its associated template items for the 
        /// logged in users company.
        /// </summary>
        /// <returns>
        /// A list of reminder groups
        /// </returns>
        public IList<ReminderGroup> GetReminderGroupsAndTemplates()
        {
            return rda.GetAllReminderGroupsAndTemplates();
        }

        /// <summary>
        /// Returns true/false for a reminder group default exists or not
        /// </summary>
        public bool IsReminderGroupDefaultPresentForCompany()
        {
            return rda.IsReminderGroupDefaultPresentForCompany();
        }

        /// <summary>
        /// Wrapper for instantiating reminders from received and stored templates
        /// </summary>
        public bool CreateRemindersFromTemplates(IList<ReminderGroup> gList, int patientID, DateTime setupDate, DateTime currentDate)
        {
            IList<Reminder> reminders = new List<Reminder>();
            foreach (ReminderGroup rg in gList)
            {
                IList<ReminderTemplate> templates = rg.ReminderTemplates;
                foreach (ReminderTemplate rt in templates)
                {
                    Reminder reminder = GetReminderFromTemplate(rt, patientID, setupDate, currentDate);
                    // Reminders that would already be overdue when created are dropped. The
                    // compare includes the time part of currentDate, so a Current-type template
                    // with interval 0 still passes (due equals current), while a Setup-type
                    // template is kept only if setupDate plus its interval reaches currentDate.
                    if (reminder.DueDate >= currentDate)
                    {
                        reminders.Add(reminder);
                    }
                }
            }

            // Every kept reminder from every group goes to the data layer in one call; the list
            // may be empty when no template yields a future due date, or when gList has no groups.
            rda.InsertReminders(reminders);
            // Always true when no exception is thrown; failures from the data layer surface as
            // exceptions, not as false.
            return true;
        }

        /// <summary>
        /// Algorithm for translating a template into a reminder
        /// </summary>
        private Reminder GetReminderFromTemplate(ReminderTemplate rTemplate, int patientID, DateTime setupDate, DateTime currentDate)
        {
            Reminder reminder = new Reminder();
            // Only the patient id is set on the new reminder's patient; the other patient fields
            // stay as the Reminder constructor leaves them.
            reminder.Patient.PatientID = patientID;
            reminder.ReminderText = rTemplate.Text;
            DateTime dueDate;
            // Setup-type intervals count from the setup date, every other interval type from
            // currentDate. For example a setup on the 1st with interval 30 is due on the 31st,
            // whatever currentDate is.
            if (rTemplate.IntervalType == ReminderIntervalType.Setup)
            {
                dueDate = setupDate.AddDays(rTemplate.Interval);
            }
            else
            {
                dueDate = currentDate.AddDays(rTemplate.Interval);
            }
            reminder.DueDate = dueDate;
            return reminder;
        }
        #endregion
    }
}
