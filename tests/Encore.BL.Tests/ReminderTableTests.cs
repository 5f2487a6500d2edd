/*
 * Checks two static helpers of ReminderFacade that need no database: one narrows access-level
 * carriers down to the reminders at a single level, and one flattens reminders into a DataTable.
 * NewReminder builds each reminder with its patient, primary clinician, sleep doctor and sleep lab
 * filled in, so every table column has a known value to compare against.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Encore.DataContainers;
using Encore.DataContainers.Communications;
using Xunit;

namespace Encore.BL.Tests
{
    /// <summary>
    /// J36: the reminder table helpers of ReminderFacade, which need no data tier.
    /// </summary>
    public class ReminderTableTests
    {
        [Fact]
        public void FilterRemindersWithAccessLevels_KeepsOnlyTheExactAccessLevel()
        {
            Reminder readable = new Reminder { ReminderId = 1 };
            Reminder hidden = new Reminder { ReminderId = 2 };
            // Only the carrier at Read access should survive a Read filter. The None carrier must
            // be dropped, and the result holds the bare reminders rather than the carriers.
            IList<AccessLevelCarrier<Reminder>> carriers = new List<AccessLevelCarrier<Reminder>>
            {
                new AccessLevelCarrier<Reminder>(readable, AccessLevelTypes.Read),
                new AccessLevelCarrier<Reminder>(hidden, AccessLevelTypes.None)
            };

            IList<Reminder> filtered = ReminderFacade.FilterRemindersWithAccessLevels(carriers, AccessLevelTypes.Read);

            // The sequence comparison goes element by element, so an extra entry, a duplicate or
            // the hidden reminder in the result would fail it.
            Assert.Equal(new[] { readable }, filtered);
        }

        [Fact]
        public void ConvertReminderListToDataTable_FillsTheColumnsAndWordsTheStatus()
        {
            Reminder reminder = NewReminder(7, completed: false, deleted: false);
            // The home phone is set only on the first reminder, and that is the only row whose
            // PatientHomePhone is checked.
            reminder.Patient.AssociatedPerson.ContactMethods.SetValue(ContactMethodTypes.PhoneHome, "555-0100");

            // Two rows are added with status flags set to test the status wording. The name format
            // has first and last name tokens, and the test expects them to produce "Pat Doe" in
            // FullName.
            DataTable table = ReminderFacade.ConvertReminderListToDataTable(
                new List<Reminder> { reminder, NewReminder(8, true, true), NewReminder(9, false, true) }, "%FirstName% %LastName%");

            // Both the column names and their order are checked, so adding or reordering a column
            // in the helper breaks this assertion.
            Assert.Equal(
                new[] { "ReminderID", "PatientGuid", "FullName", "PatientID", "DueDate", "ReminderText", "Clinician", "SleepDoctor", "SleepLab", "PatientHomePhone", "Completed", "Deleted", "ReminderStatus" },
                table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            DataRow row = table.Rows[0];
            Assert.Equal(7, row["ReminderID"]);
            Assert.Equal(reminder.Patient.GUID, row["PatientGuid"]);
            Assert.Equal("Pat Doe", row["FullName"]);
            // PatientID holds the reminder's PatientUUID string ("UUID-7" for id 7), not a numeric
            // patient id.
            Assert.Equal("UUID-7", row["PatientID"]);
            Assert.Equal("Call the patient", row["ReminderText"]);
            // Clinician and SleepDoctor are expected as the person's first and last names joined
            // by a single space.
            Assert.Equal("Cli Nician", row["Clinician"]);
            Assert.Equal("Sleep Doc", row["SleepDoctor"]);
            Assert.Equal("North Lab", row["SleepLab"]);
            Assert.Equal("555-0100", row["PatientHomePhone"]);
            // Completed wins over Deleted; Pending only when neither flag is set.
            Assert.Equal(new[] { "Pending", "Completed", "Deleted" }, table.Rows.Cast<DataRow>().Select(r => (string)r["ReminderStatus"]));
        }

        /// <summary>
        /// Builds an unsaved reminder whose text, names and lab are the same for every id. Only the
        /// id, the UUID suffix, the two status flags and the patient GUID differ between calls.
        /// </summary>
        private static Reminder NewReminder(int id, bool completed, bool deleted)
        {
            Reminder reminder = new Reminder
            {
                ReminderId = id,
                PatientUUID = "UUID-" + id,
                DueDate = new DateTime(2026, 12, 1),
                ReminderText = "Call the patient",
                Completed = completed,
                Deleted = deleted
            };
            // A new GUID is made on each call, so the PatientGuid check on row 0 can only pass if
            // the helper copies the GUID of that same reminder.
            reminder.Patient.GUID = Guid.NewGuid();
            reminder.Patient.AssociatedPerson.FirstName = "Pat";
            reminder.Patient.AssociatedPerson.LastName = "Doe";
            reminder.Patient.PrimaryClinician.AssociatedPerson.FirstName = "Cli";
            reminder.Patient.PrimaryClinician.AssociatedPerson.LastName = "Nician";
            reminder.Patient.SleepDoc.AssociatedPerson.FirstName = "Sleep";
            reminder.Patient.SleepDoc.AssociatedPerson.LastName = "Doc";
            reminder.Patient.SleepLab.Name = "North Lab";
            return reminder;
        }
    }
}
