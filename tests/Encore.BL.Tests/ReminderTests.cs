/*
 * Integration tests for reminders, reminder groups, the MyDay navigation tree and lists, and
 * questionnaire templates. Every test starts with SignInToNewCompany, so its data lives in a
 * company of its own. The helpers add patients through PatientFacade, build unsaved reminders that
 * carry only a patient id, and write MyDay item rows straight into Db.MyDayItems. The MyDay
 * queries then have items to count and list. Results are read back only through the public query
 * methods of the facades and managers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Encore.BL.Interface.DataTransferObjects;
using Encore.DAL.SQLServer;
using Encore.DataContainers;
using Encore.DataContainers.Communications;
using Encore.DataContainers.CustomQuestionnaire;
using Encore.DataContainers.Entity;
using Encore.DataContainers.People;
using Encore.DataContainers.Security;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using Xunit;
using static Encore.BL.Tests.TestPrincipal;

namespace Encore.BL.Tests
{
    /// <summary>
    /// Reminders, reminder groups, the MyDay dashboard and questionnaire templates (J35, J37-J40)
    /// through ReminderFacade, MyDayManagement and CustomQuestionnaireManagement.
    /// </summary>
    public class ReminderTests
    {
        /// <summary>
        /// CompanyPatientId comes from Unique, which keeps repeated calls from colliding. PatientID
        /// is read back after AddPatient, so that call is expected to assign it.
        /// </summary>
        private static int NewPatient(EncoreIdentity identity, string lastName)
        {
            Patient patient = new Patient { CompanyPatientId = Unique("UUID") };
            patient.AssociatedPerson.FirstName = "Pat";
            patient.AssociatedPerson.LastName = lastName;
            PatientFacade.Factory().AddPatient(patient, identity.Name, identity.CompanyId);
            return patient.PatientID;
        }

        /// <summary>
        /// ReminderId is left at 0, which lets the tests tell whether a save assigned one.
        /// </summary>
        private static Reminder NewReminder(int patientId, string text, DateTime dueDate)
        {
            Reminder reminder = new Reminder { ReminderText = text, DueDate = dueDate };
            reminder.Patient.PatientID = patientId;
            return reminder;
        }

        private static int[] Ids(IEnumerable<Reminder> reminders)
        {
            return reminders.Select(r => r.ReminderId).ToArray();
        }

        /// <summary>
        /// A companyId of 0 means the identity's own company, and a null created time means the
        /// current time. ItemID comes from Db.NextIdentity, so every row gets a fresh key.
        /// </summary>
        private static void AddItem(EncoreIdentity identity, MyDayNavItemType type, int patientId, int companyId = 0, string text = "item", DateTime? created = null)
        {
            Db.MyDayItems.Add(new Database.MyDayItemRow
            {
                ItemID = Db.NextIdentity("MyDayItems"),
                ItemType = type,
                UserName = identity.Name,
                CompanyId = companyId == 0 ? identity.CompanyId : companyId,
                PatientId = patientId,
                Text = text,
                CreatedDate = created ?? DateTime.Now
            });
        }

        /// <summary>
        /// The MyDay methods take a principal rather than a user name, so each call wraps the
        /// identity fresh.
        /// </summary>
        private static EncorePrincipal Principal(EncoreIdentity identity)
        {
            return new EncorePrincipal(identity);
        }

        #region J35 reminders

        [Fact]
        public void J35_Reminders_AreFoundByUserPatientAndId()
        {
            EncoreIdentity me = SignInToNewCompany(EncoreRoleType.Clinician);
            int smith = NewPatient(me, "Smith"), jones = NewPatient(me, "Jones");
            ReminderFacade facade = ReminderFacade.Factory();
            Reminder call = NewReminder(smith, "Call", DateTime.Today.AddDays(2));
            Reminder visit = NewReminder(jones, "Visit", DateTime.Today.AddDays(5));
            Reminder done = NewReminder(smith, "Done", DateTime.Today.AddDays(1));
            // Three insert paths are used: with an explicit user and company, AddReminder, and
            // InsertReminder alone. The user query below expects all three under me.Name.
            facade.InsertReminder(call, me.Name, me.CompanyId);
            facade.AddReminder(visit);
            facade.InsertReminder(done);
            // Only done is completed, which sets up the AllActive filter and the Completed check
            // further down.
            facade.CompleteReminders(new List<int> { done.ReminderId });
            int pages;

            IList<AccessLevelCarrier<Reminder>> mine = facade.GetRemindersByUser(me.Name, Status.All, PatientSearchType.LastName);
            Assert.Equal(new[] { call.ReminderId, visit.ReminderId, done.ReminderId }, Ids(mine.Select(c => c.Carried)));
            // Every carrier returned for the user's own reminders must carry Read access.
            Assert.All(mine, c => Assert.Equal(AccessLevelTypes.Read, c.AccessLevel));
            // The filter "sm" on last name keeps the Smith reminders and drops Jones's visit.
            // AllActive then drops done because it is completed, which leaves only call.
            Assert.Equal(new[] { call.ReminderId }, Ids(facade.GetRemindersByUser(me.Name, Status.All, ReminderSearchFilters.AllActive, "sm", PatientSearchType.LastName, 1, 10, "DueDate", "Ascending", out pages).Select(c => c.Carried)));
            // Sorted by due date descending, the order is visit (+5), call (+2), done (+1). With a
            // page size of 2, page 2 holds only done, and the page count is 3 reminders over 2 per
            // page, rounded up to 2.
            Assert.Equal(new[] { done.ReminderId }, Ids(facade.GetRemindersByUser(me.Name, Status.All, ReminderSearchFilters.DueDate, "", PatientSearchType.LastName, 2, 2, "DueDate", "Descending", out pages).Select(c => c.Carried)));
            Assert.Equal(2, pages);
            // The date cutoff of today+2 keeps done (+1) and call (+2) but drops visit (+5). This
            // shows the cutoff includes its own day.
            Assert.Equal(new[] { done.ReminderId, call.ReminderId }, Ids(facade.GetRemindersByUser(me.Name, Status.All, DateTime.Today.AddDays(2), PatientSearchType.LastName).Select(c => c.Carried)));

            Assert.Equal(new[] { call.ReminderId, done.ReminderId }, Ids(facade.GetRemindersByPatient(smith, Status.All)));
            // Smith has two reminders. Page 1 of size 1 in ascending due-date order gives done
            // (+1), and there are 2 pages in all.
            Assert.Equal(new[] { done.ReminderId }, Ids(facade.GetRemindersByPatient(smith, Status.All, 1, 1, "DueDate", "Ascending", out pages)));
            Assert.Equal(2, pages);
            // The cutoff of today+1 excludes call (+2), which leaves done.
            Assert.Equal(new[] { done.ReminderId }, Ids(facade.GetRemindersByPatient(smith, Status.All, DateTime.Today.AddDays(1))));

            Reminder found = facade.GetReminderById(call.ReminderId);
            Assert.Equal("Call", found.ReminderText);
            Assert.Equal("Smith", found.Patient.AssociatedPerson.LastName);
            // The reminder read back is expected to carry the patient's CompanyPatientId as its
            // PatientUUID.
            Assert.Equal(found.Patient.CompanyPatientId, found.PatientUUID);
            Assert.True(facade.GetReminderById(done.ReminderId).Completed);

            // The default sort and the default filter must each be one of the choices in their own
            // list.
            Assert.Contains(facade.GetDefaultReminderSortBy(), facade.GetReminderSortByList());
            Assert.Contains(facade.GetDefaultReminderFilterBy(), facade.GetReminderFilterByList());
            facade.DeleteReminders(new List<int> { visit.ReminderId, done.ReminderId });
            // The deleted reminders can still be read by id with Deleted set, while call stays
            // undeleted.
            Assert.Equal(new[] { false, true, true }, new[] { call, visit, done }.Select(r => facade.GetReminderById(r.ReminderId).Deleted));
        }

        [Theory]
        [InlineData("", 1, "ReminderDataVR_ReminderTextRequired")]
        [InlineData("Call", 0, "ReminderDataVR_PatientRequired")]
        [InlineData("Call", -1, "ReminderDataVR_ReminderDueDateInvalid")]
        public void Save_RefusesAnInvalidReminder(string text, int patient, string key)
        {
            EncoreIdentity me = SignInToNewCompany(EncoreRoleType.Clinician);
            int patientId = patient == 0 ? 0 : NewPatient(me, "Smith");
            Reminder reminder = NewReminder(patientId, text, patient < 0 ? DateTime.Today.AddDays(-1) : DateTime.Today.AddDays(1));

            ValidationResults results = ReminderFacade.Factory().Save(reminder);

            Assert.Equal(new[] { key }, results.Select(r => r.Key));
            // A failed Save must assign no id and store nothing, which the empty user list
            // confirms.
            Assert.Equal(0, reminder.ReminderId);
            Assert.Empty(ReminderFacade.Factory().GetRemindersByUser(me.Name, Status.All, PatientSearchType.LastName));
        }

        [Fact]
        public void Save_StoresAValidReminderDueDateWithoutItsTime()
        {
            EncoreIdentity me = SignInToNewCompany(EncoreRoleType.Clinician);
            // The due date has a time of 14:30, and the stored DueDate is expected to be only its
            // date part.
            DateTime due = DateTime.Today.AddDays(3).AddHours(14).AddMinutes(30);
            Reminder reminder = NewReminder(NewPatient(me, "Smith"), "Call", due);

            Assert.True(ReminderFacade.Factory().Save(reminder).IsValid);

            Assert.Equal(due.Date, ReminderFacade.Factory().GetReminderById(reminder.ReminderId).DueDate);
        }

        [Fact]
        public void UpdateReminder_LetsTheBackdatedMessageAloneThroughWithEmptyResults()
        {
            EncoreIdentity me = SignInToNewCompany(EncoreRoleType.Clinician);
            ReminderFacade facade = ReminderFacade.Factory();
            Reminder reminder = NewReminder(NewPatient(me, "Smith"), "Call", DateTime.Today.AddDays(3));
            facade.InsertReminder(reminder);

            // An update whose only problem is a past due date is expected to pass with no results
            // at all and to be saved, date included.
            reminder.DueDate = DateTime.Today.AddDays(-2);
            reminder.ReminderText = "Call again";
            ValidationResults backdated = facade.UpdateReminder(reminder);
            Assert.True(backdated.IsValid);
            Assert.Equal(0, backdated.Count());
            Assert.Equal("Call again", facade.GetReminderById(reminder.ReminderId).ReminderText);
            Assert.Equal(DateTime.Today.AddDays(-2), facade.GetReminderById(reminder.ReminderId).DueDate);

            // With the text also empty, both keys come back, in this order, and the stored text
            // stays "Call again".
            reminder.ReminderText = "";
            ValidationResults refused = facade.UpdateReminder(reminder);
            Assert.Equal(new[] { "ReminderDataVR_ReminderTextRequired", "ReminderDataVR_ReminderDueDateInvalid" }, refused.Select(r => r.Key));
            Assert.Equal("Call again", facade.GetReminderById(reminder.ReminderId).ReminderText);
        }

        #endregion

        #region J37 reminder groups

        [Fact]
        public void J37_ReminderGroups_AreSavedListedCountedAndDeleted()
        {
            SignInToNewCompany();
            ReminderFacade facade = ReminderFacade.Factory();
            // A new company starts with no default reminder group.
            Assert.False(facade.IsReminderGroupDefaultPresentForCompany());
            ReminderGroup standard = new ReminderGroup { Name = "Standard", IsDefault = true };
            standard.ReminderTemplates.Add(new ReminderTemplate { Text = "Week one call", Interval = 7, IntervalType = ReminderIntervalType.Setup });
            standard.ReminderTemplates.Add(new ReminderTemplate { Text = "Follow up", Interval = 30, IntervalType = ReminderIntervalType.Current });
            ReminderGroup other = new ReminderGroup { Name = "Alternative" };
            facade.SaveReminderGroup(standard);
            facade.SaveReminderGroup(other);

            ReminderGroup stored = facade.GetReminderGroup(standard.ReminderGroupID);
            Assert.Equal(new[] { "Week one call", "Follow up" }, stored.ReminderTemplates.Select(t => t.Text));
            Assert.Equal(ReminderIntervalType.Current, stored.ReminderTemplates[1].IntervalType);
            // The groups are listed by name, so "Alternative" comes before "Standard" even though
            // it was saved second.
            Assert.Equal(new[] { "Alternative", "Standard" }, facade.GetReminderGroupsAndTemplates().Select(g => g.Name));
            Assert.True(facade.IsReminderGroupDefaultPresentForCompany());
            // With the default group saved, this count is expected to be 1, and it drops to 0 once
            // that group is deleted.
            Assert.Equal(1, facade.GetPatientReminderGroupsByCompany());

            // Removing a template from the loaded group and saving again is expected to remove it
            // from storage too.
            stored.ReminderTemplates.RemoveAt(0);
            facade.SaveReminderGroup(stored);
            Assert.Equal(new[] { "Follow up" }, facade.GetReminderGroup(standard.ReminderGroupID).ReminderTemplates.Select(t => t.Text));

            facade.DeleteReminderGroup(standard.ReminderGroupID);
            // A deleted group reads back as null.
            Assert.Null(facade.GetReminderGroup(standard.ReminderGroupID));
            Assert.False(facade.IsReminderGroupDefaultPresentForCompany());
            Assert.Equal(0, facade.GetPatientReminderGroupsByCompany());
        }

        [Fact]
        public void CreateRemindersFromTemplates_CountsSetupFromSetupDateOthersFromCurrentAndDropsOverdue()
        {
            EncoreIdentity me = SignInToNewCompany(EncoreRoleType.Clinician);
            int patientId = NewPatient(me, "Smith");
            // The setup date is ten days before today, and now keeps its time of day so the exact
            // due dates can be compared.
            DateTime setup = DateTime.Today.AddDays(-10), now = DateTime.Now;
            ReminderGroup group = new ReminderGroup();
            group.ReminderTemplates.Add(new ReminderTemplate { Text = "Setup30", Interval = 30, IntervalType = ReminderIntervalType.Setup });
            group.ReminderTemplates.Add(new ReminderTemplate { Text = "Setup5", Interval = 5, IntervalType = ReminderIntervalType.Setup });
            ReminderGroup second = new ReminderGroup();
            second.ReminderTemplates.Add(new ReminderTemplate { Text = "Current0", Interval = 0, IntervalType = ReminderIntervalType.Current });
            second.ReminderTemplates.Add(new ReminderTemplate { Text = "Current7", Interval = 7, IntervalType = ReminderIntervalType.Current });

            // Setup templates count from the setup date: Setup30 falls on today+20 and is kept,
            // while Setup5 falls on today-5 and is dropped as overdue. Current templates count
            // from now, so Current0 falls on now and Current7 on now+7.
            Assert.True(ReminderFacade.Factory().CreateRemindersFromTemplates(new List<ReminderGroup> { group, second }, patientId, setup, now));

            IList<Reminder> created = ReminderFacade.Factory().GetRemindersByPatient(patientId, Status.All, null);
            // The expected order follows the due dates: now, now+7, then today+20.
            Assert.Equal(new[] { "Current0", "Current7", "Setup30" }, created.Select(r => r.ReminderText));
            Assert.Equal(new[] { now, now.AddDays(7), setup.AddDays(30) }, created.Select(r => r.DueDate));
        }
        #endregion

        #region J38 MyDay navigation tree

        /// <summary>
        /// Builds the navigation source and checks the shape of the whole list before returning it.
        /// These checks run for each tree test.
        /// </summary>
        private static IList<MyDayNavDataItem> Tree(EncoreIdentity identity)
        {
            IList<MyDayNavDataItem> tree = MyDayManagement.GetInstance().CreateNavigationDataSource(PatientSearchType.LastName, Principal(identity), Status.All);
            // Every parent comes before its children, and ParentID and Children agree with Parent.
            for (int i = 0; i < tree.Count; i++)
            {
                MyDayNavDataItem node = tree[i];
                // Each node's Value is the enum name for its ID.
                Assert.Equal(((MyDayNavItemType)node.ID).ToString(), node.Value);
                if (node.Parent == null)
                {
                    // Root nodes carry a ParentID of 0.
                    Assert.Equal(0, node.ParentID);
                }
                else
                {
                    Assert.Equal(node.Parent.ID, node.ParentID);
                    Assert.Contains(node, node.Parent.Children);
                    // A parent always sits at a lower index than its child, so the flat list can
                    // be read top-down.
                    Assert.InRange(tree.IndexOf(node.Parent), 0, i - 1);
                }
            }
            return tree;
        }

        private static MyDayNavItemType[] Types(IEnumerable<MyDayNavDataItem> nodes)
        {
            return nodes.Select(n => (MyDayNavItemType)n.ID).ToArray();
        }

        private static MyDayNavDataItem Node(IList<MyDayNavDataItem> tree, MyDayNavItemType type)
        {
            return tree.Single(n => n.ID == (int)type);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void J38_SleepLabClinicianTree_ShowsConnectionNodesOnlyWithPCMAcceptConnections(bool accept)
        {
            // The clinician signs in at a sleep-lab office. In the accept case,
            // PCMAcceptConnections is saved as true at company level before the tree is built.
            EncoreIdentity me = SignInToNewCompany(EncoreRoleType.Clinician, OfficeTypes.SleepLab);
            if (accept)
            {
                EntitySettings settings = new EntitySettings();
                settings.Add(new EntitySetting(EntitySettingDefinitions.PCMAcceptConnections, EntityHierarchyLevel.Company, me.CompanyId, true));
                Assert.True(AppConfigFacade.Factory().SaveEntitySettings(settings).IsValid);
            }
            int patientId = NewPatient(me, "Smith");
            // Two red alerts and one first follow-up item give the expected node counts of 2 and
            // 1, while yellow alerts, which have no items, count 0.
            AddItem(me, MyDayNavItemType.CLINICIAN_REDALERT, patientId);
            AddItem(me, MyDayNavItemType.CLINICIAN_REDALERT, patientId);
            AddItem(me, MyDayNavItemType.CLINICIAN_FU1, patientId);

            IList<MyDayNavDataItem> tree = Tree(me);

            Assert.Equal(MyDayNavItemType.MYDAY, (MyDayNavItemType)tree[0].ID);
            Assert.Equal(new[] { MyDayNavItemType.CLINICIAN_REMINDERS, MyDayNavItemType.PATIENT_NOTIFICATIONS, MyDayNavItemType.MYPATIENT, MyDayNavItemType.OFFICE_VISITS, MyDayNavItemType.OTHER },
                Types(tree[0].Children));
            MyDayNavItemType[] connected = { MyDayNavItemType.CLINICIAN_RECENTCONNECTION, MyDayNavItemType.CLINICIAN_MISSEDCONNECTION, MyDayNavItemType.OFFICE_OVERDUE };
            // Intersect keeps the order of the tree, so the three connection-related nodes must
            // appear in that order when accepted and must be absent otherwise.
            Assert.Equal(accept ? connected : new MyDayNavItemType[0], Types(tree).Intersect(connected).ToArray());
            // DEVICES_SLEEPLAB is the only root besides MYDAY.
            Assert.Equal(new[] { MyDayNavItemType.DEVICES_SLEEPLAB }, Types(tree.Where(n => n.Parent == null && n.ID != (int)MyDayNavItemType.MYDAY)));
            Assert.Equal(2, Node(tree, MyDayNavItemType.CLINICIAN_REDALERT).Count);
            Assert.Equal(1, Node(tree, MyDayNavItemType.CLINICIAN_FU1).Count);
            Assert.Equal(0, Node(tree, MyDayNavItemType.CLINICIAN_YELLOWALERT).Count);
        }

        [Fact]
        public void MyDayTree_SleepLabDMEUser_GetsPatientTasksUnderOfficeTasks()
        {
            EncoreIdentity me = SignInToNewCompany(EncoreRoleType.DMEUser, OfficeTypes.SleepLab);

            IList<MyDayNavDataItem> tree = Tree(me);

            // The whole flat tree is compared, so this role and office type get exactly these six
            // nodes in this order.
            Assert.Equal(new[] { MyDayNavItemType.MYDAY, MyDayNavItemType.OFFICE_TASKS, MyDayNavItemType.PATIENT_TASKS, MyDayNavItemType.OFFICE_PENDINGHMETEST, MyDayNavItemType.OFFICE_ACKNOWLEDGEMENTNEEDED, MyDayNavItemType.DEVICES_SLEEPLAB },
                Types(tree));
            // PATIENT_TASKS hangs under OFFICE_TASKS rather than under MYDAY.
            Assert.Equal((int)MyDayNavItemType.OFFICE_TASKS, Node(tree, MyDayNavItemType.PATIENT_TASKS).ParentID);
        }

        [Fact]
        public void MyDayTree_DMEOfficeAdmin_GetsRecentNodesAndOneDevicesNode()
        {
            // With the default sign-in, the tree has one devices node, DEVICES_OFFICE, and the
            // three recent nodes as the children of MYDAY.
            EncoreIdentity me = SignInToNewCompany();

            IList<MyDayNavDataItem> tree = Tree(me);

            Assert.Equal(new[] { MyDayNavItemType.MYDAY, MyDayNavItemType.DEVICES_OFFICE, MyDayNavItemType.RECENT_RESPONSE, MyDayNavItemType.RECENT_ALERT, MyDayNavItemType.RECENT_NOTIFICATION },
                Types(tree));
            Assert.Equal(new[] { MyDayNavItemType.RECENT_RESPONSE, MyDayNavItemType.RECENT_ALERT, MyDayNavItemType.RECENT_NOTIFICATION }, Types(tree[0].Children));
        }
        #endregion

        #region J39 MyDay lists and actions

        [Fact]
        public void J39_MyDayLists_ComeFromTheUsersItems()
        {
            EncoreIdentity me = SignInToNewCompany(EncoreRoleType.Clinician);
            EncoreIdentity someoneElse = SignInToNewCompany(EncoreRoleType.Clinician);
            // After the second sign-in, TestPrincipal.Set makes me the current principal again
            // before the patients and the reminder are created.
            TestPrincipal.Set(me.Name, me.UserId, me.CompanyId, me.OfficeId, me.OfficeType, EncoreRoleType.Clinician);
            int adams = NewPatient(me, "Adams"), brown = NewPatient(me, "Brown");
            DateTime earlier = DateTime.Now.AddHours(-2);
            AddItem(me, MyDayNavItemType.CLINICIAN_REDALERT, adams, text: "old", created: earlier);
            AddItem(me, MyDayNavItemType.CLINICIAN_REDALERT, adams, text: "new");
            AddItem(me, MyDayNavItemType.CLINICIAN_YELLOWALERT, adams);
            AddItem(me, MyDayNavItemType.CLINICIAN_REDALERT, brown);
            // A company-level item carries patient id 0 and is meant for GetCompanyItems, not the
            // patient list.
            AddItem(me, MyDayNavItemType.DEVICES_OFFICE, 0, text: "modem", created: new DateTime(2026, 3, 4));
            // This item belongs to another user, so it must not add to Brown's count for me.
            AddItem(someoneElse, MyDayNavItemType.CLINICIAN_REDALERT, brown);
            Reminder reminder = NewReminder(adams, "Call", DateTime.Today.AddDays(1));
            ReminderFacade.Factory().InsertReminder(reminder);
            MyDayManagement myDay = MyDayManagement.GetInstance();
            MyDayNavItemType[] alerts = { MyDayNavItemType.CLINICIAN_REDALERT, MyDayNavItemType.CLINICIAN_YELLOWALERT };
            int count;

            // Adams has three alert items (two red, one yellow) and Brown has one, so sorting by
            // ItemCount descending with a page size of 1 puts Adams first. The count is expected
            // to be 2 patients.
            IList<MyDayPatientInfo> patients = myDay.GetPatientList(alerts, PatientSearchType.LastName, Principal(me), Status.All, 1, 1, "ItemCount", "Descending", out count);
            Assert.Equal(2, count);
            Assert.Equal("Adams", patients.Single().LastName);
            Assert.Equal(3, patients.Single().ItemCount);
            // Page 2 holds Brown with a single item.
            Assert.Equal(new[] { 1 }, myDay.GetPatientList(alerts, PatientSearchType.LastName, Principal(me), Status.All, 2, 1, "ItemCount", "Descending", out count).Select(p => p.ItemCount));

            MyDayCompanyItem device = myDay.GetCompanyItems(new[] { MyDayNavItemType.DEVICES_OFFICE }, PatientSearchType.LastName, Principal(me), Status.All, 1033, 1, 10, "CreatedDate", "Ascending", out count).Single();
            Assert.Equal("modem", device.Text);
            // CreatedDateText is the created date already formatted as text.
            Assert.Equal("3/4/2026", device.CreatedDateText);

            // The totals follow the order of the alerts array: red 2, then yellow 1.
            Assert.Equal(new[] { 2, 1 }, myDay.GetDetailTotals(alerts, Status.All, Principal(me), adams).Select(t => t.Count));
            Assert.Equal(new[] { "Call" }, myDay.GetRemindersDetail(Status.All, Principal(me), adams).Select(r => r.ReminderText));
            // Notifications come back newest first, so "new" comes before "old", which was created
            // two hours earlier.
            Assert.Equal(new[] { "new", "old" }, myDay.GetNotificationsDetail(MyDayNavItemType.CLINICIAN_REDALERT, Status.All, Principal(me), adams).Select(n => n.Text));
        }

        [Fact]
        public void AcknowledgeAndDeleteByPatient_ActOnlyOnTheUsersCompanyAndPatient()
        {
            EncoreIdentity me = SignInToNewCompany(EncoreRoleType.Clinician);
            int adams = NewPatient(me, "Adams"), brown = NewPatient(me, "Brown");
            // A fresh company id that no signed-in identity uses. It marks a row that acknowledge
            // and delete must leave alone.
            int otherCompany = Db.NextIdentity("Companies");
            MyDayNavItemType red = MyDayNavItemType.CLINICIAN_REDALERT;
            AddItem(me, red, adams, text: "mine");
            AddItem(me, red, adams, companyId: otherCompany, text: "other company");
            AddItem(me, red, brown, text: "other patient");
            AddItem(me, MyDayNavItemType.CLINICIAN_YELLOWALERT, adams, text: "other type");
            MyDayManagement myDay = MyDayManagement.GetInstance();
            MyDayNavItemType[] types = { red };

            // Acknowledging red items for Adams must mark only the row in my company for Adams.
            // Brown's row, the other company's row and the yellow item stay unacknowledged.
            myDay.AcknowledgeByPatient(types, Status.All, Principal(me), adams);
            Assert.Equal(new[] { "mine" }, myDay.GetNotificationsDetail(red, Status.All, Principal(me), adams).Concat(myDay.GetNotificationsDetail(red, Status.All, Principal(me), brown))
                .Where(n => n.Acknowledged).Select(n => n.Text));
            Assert.False(myDay.GetNotificationsDetail(MyDayNavItemType.CLINICIAN_YELLOWALERT, Status.All, Principal(me), adams).Single().Acknowledged);

            // Deleting works under the same scope as acknowledging. The detail for Adams still
            // returns the other company's row, so that query does not narrow by company the way
            // delete does.
            myDay.DeleteByPatient(types, Status.All, Principal(me), adams);
            Assert.Equal(new[] { "other company" }, myDay.GetNotificationsDetail(red, Status.All, Principal(me), adams).Select(n => n.Text));
            // Red drops to 1 (the other company's row), and yellow stays at 1 because it was not
            // in the types given.
            Assert.Equal(new[] { 1, 1 }, myDay.GetDetailTotals(new[] { red, MyDayNavItemType.CLINICIAN_YELLOWALERT }, Status.All, Principal(me), adams).Select(t => t.Count));
            Assert.Single(myDay.GetNotificationsDetail(red, Status.All, Principal(me), brown));
        }
        #endregion

        #region J40 questionnaire templates

        [Fact]
        public void J40_QuestionnaireTemplates_AreSavedVersionedAndOfferedWhileActive()
        {
            EncoreIdentity me = SignInToNewCompany();
            int patientId = NewPatient(me, "Smith");
            CustomQuestionnaireManagement management = CustomQuestionnaireManagement.GetInstance();
            CustomQuestionnaire template = new CustomQuestionnaire { Name = Unique("Sleepiness"), Active = true };
            management.SaveQuestionnaireTemplate(template, new List<CustomQuestion> { new CustomQuestion { QuestionText = "Tired?" }, new CustomQuestion { QuestionText = "Snoring?" } });

            // The first save gives version 1 and makes the template active for the company's
            // patients.
            Assert.Equal(new[] { 1 }, management.GetQuestionnaireTemplates().Select(t => t.Version));
            Assert.Equal(new[] { "Tired?", "Snoring?" }, management.GetTemplateQuestions(template.QuestionnaireTemplateID).Select(q => q.QuestionText));
            Assert.Equal(new[] { template.QuestionnaireTemplateID }, management.GetActiveTemplates(patientId).Select(t => t.QuestionnaireTemplateID));

            // Saving the same template again raises its version to 2 and replaces its questions,
            // and it is still listed as one template.
            management.SaveQuestionnaireTemplate(template, new List<CustomQuestion> { new CustomQuestion { QuestionText = "Mask fit?" } });
            Assert.Equal(2, management.GetQuestionnaireTemplates().Single().Version);
            Assert.Equal(new[] { "Mask fit?" }, management.GetTemplateQuestions(template.QuestionnaireTemplateID).Select(q => q.QuestionText));

            // Setting the status to false removes the template from the active list while keeping
            // it in the template list.
            management.UpdateQuestionnaireTemplateStatus(template.QuestionnaireTemplateID, false);
            Assert.Empty(management.GetActiveTemplates(patientId));
            Assert.False(management.GetQuestionnaireTemplates().Single().Active);

            // Once another company is signed in, reactivating has no visible effect there, and
            // that company sees no templates at all.
            EncoreIdentity otherCompany = SignInToNewCompany();
            management.UpdateQuestionnaireTemplateStatus(template.QuestionnaireTemplateID, true);
            Assert.Empty(management.GetActiveTemplates(NewPatient(otherCompany, "Jones")));
            Assert.Empty(management.GetQuestionnaireTemplates());
        }
        #endregion
    }
}
