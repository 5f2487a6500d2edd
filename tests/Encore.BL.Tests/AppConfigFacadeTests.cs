/*
 * Exercises AppConfigFacade end to end against the in-memory database. Each test gets a fresh
 * company with a DME office and a company administrator set on the thread principal, and then
 * works through the facade from AppConfigFacade.Factory(). Results are checked through the
 * facade's own getters and also by reading the Db tables directly, so a change on either side
 * shows up here. Names and External IDs come from Unique, and extra companies from NewCompany.
 * That keeps one test's records out of another's lookups and lets a test check that a lookup stays
 * within its own company.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net.Configuration;
using Encore.BL;
using Encore.DAL.Interface;
using Encore.DAL.SQLServer;
using Encore.DataContainers;
using Encore.DataContainers.BusinessUnits;
using Encore.DataContainers.Communications;
using Encore.DataContainers.Entity;
using Encore.DataContainers.Insurance;
using Encore.DataContainers.People;
using Encore.DI;
using Encore.SqlServer.Contract;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using Xunit;
using static Encore.BL.Tests.TestPrincipal;

namespace Encore.BL.Tests
{
    /// <summary>
    /// The jobs of AppConfigFacade (J1-J11), each through AppConfigFacade.Factory() with the thread
    /// principal of a fresh company, and the rules they rest on.
    /// </summary>
    public class AppConfigFacadeTests
    {
        /// <summary>
        /// The company and DME office made for this test instance. xUnit builds a new instance for
        /// each test, so no two tests share them.
        /// </summary>
        private int companyId;
        private int officeId;
        private readonly AppConfigFacade facade;

        /// <summary>
        /// The company and office are created first because the principal set next carries both
        /// ids. The user name gets a fresh Guid so that no two tests sign in under one login.
        /// </summary>
        public AppConfigFacadeTests()
        {
            this.companyId = NewCompany().Id;
            this.officeId = NewOffice(this.companyId, OfficeTypes.DME, false);
            TestPrincipal.Set("user-" + Guid.NewGuid(), 0, this.companyId, this.officeId, OfficeTypes.DME, EncoreRoleType.CompanyAdmin);
            this.facade = AppConfigFacade.Factory();
        }

        /// <summary>
        /// Fills in only the names and External ID. InvalidPlansAndPhysicians passes a null or
        /// empty last name to fail the last-name rule.
        /// </summary>
        private static Physician NewPhysician(string lastName, string externalId)
        {
            Physician physician = new Physician { ExternalId = externalId };
            physician.AssociatedPerson.FirstName = "Ann";
            physician.AssociatedPerson.LastName = lastName;
            return physician;
        }

        /// <summary>
        /// Adds a patient through PatientFacade and returns the PatientID that AddPatient leaves on
        /// the object. Callers pass 0 where they need no lab or sleep doctor.
        /// </summary>
        private int NewPatient(int dmeOfficeId, int sleepLabId, int sleepDoctorId)
        {
            Patient patient = new Patient();
            patient.AssociatedPerson.FirstName = "Pat";
            patient.AssociatedPerson.LastName = Unique("Patient");
            patient.DmeOffice = new Office { Id = dmeOfficeId };
            patient.SleepLab = new Office { Id = sleepLabId };
            patient.SleepDoc.AssociatedPerson.Id = sleepDoctorId;
            PatientFacade.Factory().AddPatient(patient, "someone", this.companyId);
            return patient.PatientID;
        }

        /// <summary>
        /// The ToBeRegistered flag alone does not decide registration. The tests expect AddSleepLab
        /// to register such a lab, while AddUnregisteredSleepLab and SetUnregisteredSleepLab leave
        /// it unregistered even when the flag is true.
        /// </summary>
        private static Office NewLab(string externalId, bool toBeRegistered)
        {
            return new Office { Name = Unique("Lab"), ExternalId = externalId, Type = OfficeTypes.SleepLab, ToBeRegistered = toBeRegistered };
        }

        [Fact]
        public void ContactTypesAndReasons_AreAddedFoundChangedAndRemoved()
        {
            int typeId = this.facade.AddContactType(new EncoreListItem { DataValue = "Phone", ExternalId = Unique("CT"), SortOrder = 2 });
            Assert.True(typeId > 0);
            // The lookup by description ignores case: "Phone" was stored, and "PHONE" finds it.
            Assert.Equal(typeId, this.facade.GetContactTypeByDescription("PHONE"));
            ContactTypeData type = this.facade.GetContactType(typeId);
            // The rename only reaches the stored row through SetContactType. The lookup by "Fax"
            // below proves that it did.
            type.Description = "Fax";
            this.facade.SetContactType(type);
            Guid typeGuid;
            // The overload that takes a user name and company also returns the record's Guid
            // through the out parameter, which must come back set.
            Assert.Equal(typeId, this.facade.GetContactTypeByDescription("Fax", "someone", this.companyId, out typeGuid));
            Assert.NotEqual(Guid.Empty, typeGuid);
            Assert.Equal(2, this.facade.GetContactType(typeId, "someone", this.companyId).SortOrder);
            // The company-scoped read of the same id under a brand-new company gives null.
            Assert.Null(this.facade.GetContactType(typeId, "someone", NewCompany().Id));
            this.facade.RemoveContactType(typeId);
            // After removal the plain read by id gives null.
            Assert.Null(this.facade.GetContactType(typeId));

            int reasonId = this.facade.AddContactReason("Follow-up");
            // Reason lookups ignore case as well: "Follow-up" was stored and "follow-up" finds it.
            Assert.Equal(reasonId, this.facade.GetContactReasonByDescription("follow-up"));
            int otherId = this.facade.AddContactReason(new ContactReasonData { Description = "Setup", ExternalId = Unique("CR") }, "someone", this.companyId);
            ContactReasonData reason = this.facade.GetContactReason(otherId, "someone", this.companyId);
            reason.Description = "Initial setup";
            this.facade.SetContactReason(reason);
            Guid reasonGuid;
            Assert.Equal(otherId, this.facade.GetContactReasonByDescription("Initial setup", "someone", this.companyId, out reasonGuid));
            // Each add overload returns the id that the matching lookup overload then finds by the
            // same description.
            Assert.Equal(this.facade.AddContactType("Email"), this.facade.GetContactTypeByDescription("Email"));
            Guid named;
            Assert.Equal(this.facade.AddContactType("Letter", "someone", this.companyId), this.facade.GetContactTypeByDescription("Letter", "someone", this.companyId, out named));
            Assert.Equal(this.facade.AddContactReason("Refill", "someone", this.companyId), this.facade.GetContactReasonByDescription("Refill", "someone", this.companyId, out named));
            this.facade.RemoveContactReason(reasonId);
            Assert.Null(this.facade.GetContactReason(reasonId));
            // Once the reason is removed, the lookup by description gives 0 rather than an id.
            Assert.Equal(0, this.facade.GetContactReasonByDescription("Follow-up"));
        }

        [Theory]
        [InlineData(ListTypes.ContactType)]
        [InlineData(ListTypes.ContactReason)]
        public void AddingAListItem_WithAnExistingExternalId_ReturnsZeroAndSavesNothing(ListTypes listType)
        {
            string externalId = Unique("X");
            // Runs once per list type. Both lists must refuse a second item whose External ID is
            // already used in the same company, through the EncoreListItem overload and also
            // through the typed overload with user and company.
            Func<EncoreListItem, int> add = item => listType == ListTypes.ContactType ? this.facade.AddContactType(item) : this.facade.AddContactReason(item);
            Assert.True(add(new EncoreListItem { DataValue = "First", ExternalId = externalId }) > 0);
            Assert.Equal(0, add(new EncoreListItem { DataValue = "Second", ExternalId = externalId }));
            int id = listType == ListTypes.ContactType
                ? this.facade.AddContactType(new ContactTypeData { Description = "Third", ExternalId = externalId }, "someone", this.companyId)
                : this.facade.AddContactReason(new ContactReasonData { Description = "Third", ExternalId = externalId }, "someone", this.companyId);
            // The typed overload refuses the same External ID in the same company.
            Assert.Equal(0, id);
            // Another company may use the same External ID.
            int otherCompany = NewCompany().Id;
            id = listType == ListTypes.ContactType
                ? this.facade.AddContactType(new ContactTypeData { Description = "Fourth", ExternalId = externalId }, "someone", otherCompany)
                : this.facade.AddContactReason(new ContactReasonData { Description = "Fourth", ExternalId = externalId }, "someone", otherCompany);
            Assert.True(id > 0);
            Assert.Equal(0, listType == ListTypes.ContactType ? this.facade.GetContactTypeByDescription("Second") : this.facade.GetContactReasonByDescription("Second"));
        }

        [Fact]
        public void InsuranceProviders_AreAddedChangedAndRemoved_AndDuplicateExternalIdsReported()
        {
            InsurancePlan plan = new InsurancePlan { Name = "Acme Health", ExternalId = Unique("IP") };
            Assert.True(this.facade.ValidateAndAddInsuranceProvider(plan).IsValid);
            Assert.True(plan.Id > 0);

            ValidationResults duplicate = this.facade.ValidateAndAddInsuranceProvider(new InsurancePlan { Name = "Other", ExternalId = plan.ExternalId });
            // Validation reports the duplicate External ID as exactly one result with this key.
            Assert.Equal("errInsuranceProviderExternalIdExists", duplicate.Single().Key);
            // The unvalidated AddInsuranceProvider does not store the duplicate either: the table
            // still holds one row with that External ID.
            this.facade.AddInsuranceProvider(new InsurancePlan { Name = "Other", ExternalId = plan.ExternalId });
            Assert.Equal(1, Db.InsuranceProviders.Count(r => r.ExternalId == plan.ExternalId));

            InsurancePlan stored = this.facade.GetInsuranceProvider(plan.Id);
            stored.Name = "Acme Care";
            // A valid rename passes through ValidateAndSetInsuranceProvider, and the plain
            // SetInsuranceProvider then saves the next name.
            Assert.True(this.facade.ValidateAndSetInsuranceProvider(stored).IsValid);
            stored.Name = "Acme Plus";
            this.facade.SetInsuranceProvider(stored);
            Assert.Equal("Acme Plus", this.facade.GetInsuranceProvider(plan.Id).Name);

            this.facade.RemoveInsuranceProvider(plan.Id);
            // After removal the read by id gives null.
            Assert.Null(this.facade.GetInsuranceProvider(plan.Id));
        }

        [Fact]
        public void InvalidPlansAndPhysicians_AreNotSaved()
        {
            string externalId = Unique("BAD");
            // A name of one space counts as missing. The failed validation saves nothing, so the
            // External ID stays unused.
            ValidationResults planResults = this.facade.ValidateAndAddInsuranceProvider(new InsurancePlan { Name = " ", ExternalId = externalId });
            Assert.Equal("InsurancePlanVR_NameRequired", planResults.Single().Key);
            Assert.False(this.facade.ExternalIDExists(externalId, (int)ListTypes.InsuranceProvider));

            InsurancePlan plan = new InsurancePlan { Name = "Kept", ExternalId = Unique("IP") };
            this.facade.AddInsuranceProvider(plan);
            // Neither the unvalidated SetInsuranceProvider with an empty name nor
            // ValidateAndSetInsuranceProvider with no name changes the stored name, which stays
            // "Kept".
            this.facade.SetInsuranceProvider(new InsurancePlan { Id = plan.Id, Name = "" });
            Assert.False(this.facade.ValidateAndSetInsuranceProvider(new InsurancePlan { Id = plan.Id }).IsValid);
            Assert.Equal("Kept", this.facade.GetInsuranceProvider(plan.Id).Name);

            // A null last name fails with exactly this key. An empty one, added without
            // validation, is not stored either, so the External ID is still free.
            ValidationResults physicianResults = this.facade.ValidateAndAddPhysician(NewPhysician(null, externalId));
            Assert.Equal("PhysicianVR_LastNameRequired", physicianResults.Single().Key);
            this.facade.AddUnregisteredPhysician(NewPhysician("", externalId));
            Assert.False(this.facade.ExternalIDExists(externalId, (int)ListTypes.Physician));
        }

        [Fact]
        public void PhysiciansAndClinicians_AreKeptOnTheCompanysList()
        {
            Physician physician = NewPhysician("Smith", Unique("PH"));
            // A successful ValidateAndAddPhysician leaves the new id in AssociatedPerson.Id, which
            // the rest of the test reads.
            Assert.True(this.facade.ValidateAndAddPhysician(physician).IsValid);
            int id = physician.AssociatedPerson.Id;
            // A second physician with the same External ID is reported under this key.
            Assert.Equal("errPhysicianExternalIdExists", this.facade.ValidateAndAddPhysician(NewPhysician("Jones", physician.ExternalId)).Single().Key);

            Physician stored = this.facade.GetPhysician(id);
            Assert.Equal("Smith", stored.AssociatedPerson.LastName);
            stored.AssociatedPerson.LastName = "Smythe";
            Assert.True(this.facade.ValidateAndUpdatePhysician(stored).IsValid);
            Assert.Equal("Smythe", this.facade.GetPhysician(id).AssociatedPerson.LastName);
            // UpdateRegisteredPhysicianListInformation returns false for a physician who is not
            // registered.
            Assert.False(this.facade.UpdateRegisteredPhysicianListInformation(stored));

            Physician registered = NewPhysician("Reg", null);
            this.facade.AddUnregisteredPhysician(registered);
            // The row is flagged registered in the table itself. Only then does
            // UpdateRegisteredPhysicianListInformation return true and save the new External ID.
            Db.Physicians.Single(r => r.Id == registered.AssociatedPerson.Id).IsRegistered = true;
            registered.ExternalId = Unique("REG");
            Assert.True(this.facade.UpdateRegisteredPhysicianListInformation(registered));
            Assert.Equal(registered.ExternalId, this.facade.GetPhysician(registered.AssociatedPerson.Id).ExternalId);

            // The test expects a specialty matching "sleep medicine" to be present without adding
            // one, and an unknown description to give 0.
            Assert.True(this.facade.GetPhysicianSpecialtyIdByDesc("sleep medicine") > 0);
            Assert.Equal(0, this.facade.GetPhysicianSpecialtyIdByDesc("Astrology"));

            ClinicalUser clinician = new ClinicalUser();
            clinician.AssociatedPerson.FirstName = "Cleo";
            clinician.AssociatedPerson.LastName = "Nurse";
            this.facade.AddUnregisteredClinician(clinician);
            clinician.AssociatedPerson.LastName = "Head Nurse";
            this.facade.UpdateUnregisteredClinician(clinician);
            // GetClinicianByGuid fills the object passed in, found by its GUID, so the updated
            // last name shows on "found".
            ClinicalUser found = new ClinicalUser();
            found.AssociatedPerson.GUID = clinician.AssociatedPerson.GUID;
            this.facade.GetClinicianByGuid(this.companyId, found);
            Assert.Equal("Head Nurse", found.AssociatedPerson.LastName);

            // The patient's sleep doctor is the first physician. The transfer must move it to the
            // registered physician.
            int patientId = NewPatient(this.officeId, 0, id);
            this.facade.TransferPhysicianAssignments(id, registered.AssociatedPerson.Id);
            Assert.Equal(registered.AssociatedPerson.Id, Db.Patients.Single(r => r.Id == patientId).SleepDoctorId);

            this.facade.RemovePhysician(id);
            // After removal the read by id gives null.
            Assert.Null(this.facade.GetPhysician(id));
        }

        [Fact]
        public void SleepLabs_AreAddedChangedTransferredAndRemoved()
        {
            Office lab = NewLab(Unique("LAB"), true);
            int labId = this.facade.AddSleepLab(lab);
            Assert.True(labId > 0);
            // AddSleepLab registers a lab whose ToBeRegistered is set, and returns 0 for a second
            // lab with the same External ID.
            Assert.True(this.facade.GetSleepLab(labId).IsRegistered);
            Assert.Equal(0, this.facade.AddSleepLab(NewLab(lab.ExternalId, true)));

            Office other = NewLab(Unique("LAB"), true);
            this.facade.AddUnregisteredSleepLab(other);
            Assert.False(this.facade.GetSleepLab(other.Id).IsRegistered);
            // One physician in the lab's group practice and one patient at the lab give counts of
            // 1 and 1.
            Physician physician = NewPhysician("Practice", null);
            physician.GroupPractice = new Office { Id = labId };
            this.facade.AddUnregisteredPhysician(physician);
            NewPatient(this.officeId, labId, 0);
            SleepLabDependancies before = this.facade.GetSleepLabAssociations(new SleepLabDependancies { SleepLabId = labId });
            Assert.Equal(new[] { 1, 1 }, new[] { before.PatientCount, before.PhysicianCount });

            // The transfer moves both, leaving 0 and 0 on the old lab and 1 and 1 on the other,
            // which started with none.
            this.facade.TransferSleepLabAssignments(labId, other.Id);
            SleepLabDependancies after = this.facade.GetSleepLabAssociations(new SleepLabDependancies { SleepLabId = labId });
            SleepLabDependancies moved = this.facade.GetSleepLabAssociations(new SleepLabDependancies { SleepLabId = other.Id });
            Assert.Equal(new[] { 0, 0, 1, 1 }, new[] { after.PatientCount, after.PhysicianCount, moved.PatientCount, moved.PhysicianCount });

            // Saving through SetUnregisteredSleepLab keeps the new name but leaves the lab
            // unregistered. This holds although the lab was registered when added and
            // ToBeRegistered is set.
            Office renamed = this.facade.GetSleepLab(labId);
            renamed.Name = "Renamed lab";
            renamed.ToBeRegistered = true;
            this.facade.SetUnregisteredSleepLab(renamed);
            Office stored = this.facade.GetSleepLab(labId);
            Assert.Equal("Renamed lab", stored.Name);
            Assert.False(stored.IsRegistered);

            this.facade.RemoveSleepLab(labId);
            // After removal the read by id gives null.
            Assert.Null(this.facade.GetSleepLab(labId));
        }

        [Fact]
        public void SendEmailMessage_SendsOnlyAValidMessage_IntoThePickupFolder()
        {
            // The pickup folder comes from the smtp section of the test configuration. It is
            // created first because Directory.GetFiles throws on a folder that does not exist.
            SmtpSection smtp = (SmtpSection)ConfigurationManager.GetSection("system.net/mailSettings/smtp");
            string folder = smtp.SpecifiedPickupDirectory.PickupDirectoryLocation;
            Directory.CreateDirectory(folder);
            string subject = Unique("Subject");
            // Counts only the .eml files holding this test's unique subject, so files left by
            // earlier runs do not count.
            Func<int> sent = () => Directory.GetFiles(folder, "*.eml").Count(f => File.ReadAllText(f).Contains(subject));

            // An invalid from address yields one result with this key. An empty subject also
            // fails, and neither writes a file.
            ValidationResults bad = this.facade.SendEmailMessage("not an address", "clinic@example.com", subject, "Body", false);
            Assert.Equal("EncoreSmtpVR_FromInvalid", bad.Single().Key);
            Assert.False(this.facade.SendEmailMessage("office@example.com", "clinic@example.com", "", "Body", false).IsValid);
            Assert.Equal(0, sent());

            // Only the fully valid message produces exactly one file.
            Assert.True(this.facade.SendEmailMessage("office@example.com", "clinic@example.com", subject, "Body", false).IsValid);
            Assert.Equal(1, sent());
        }

        [Fact]
        public void ImportExportChecks_FindRecordsByGuidWithinTheirCompany()
        {
            InsurancePlan plan = new InsurancePlan { Name = "Guid Health" };
            this.facade.AddInsuranceProvider(plan);
            Physician physician = NewPhysician("Guid", null);
            this.facade.AddUnregisteredPhysician(physician);
            Office lab = NewLab(null, false);
            this.facade.AddUnregisteredSleepLab(lab);
            int otherCompany = NewCompany().Id;

            // Each plain check finds the record by Guid. Each company check answers true only for
            // the company that owns the record.
            Assert.True(this.facade.InsuranceProviderExists(plan.Guid));
            Assert.True(this.facade.CompanyInsuranceProviderExists(this.companyId, plan.Guid));
            Assert.False(this.facade.CompanyInsuranceProviderExists(otherCompany, plan.Guid));
            Assert.True(this.facade.PersonExists(physician.AssociatedPerson.GUID));
            Assert.True(this.facade.CompanyPersonExists(this.companyId, physician.AssociatedPerson.GUID));
            Assert.False(this.facade.CompanyPersonExists(otherCompany, physician.AssociatedPerson.GUID));
            Assert.True(this.facade.OfficeExists(lab.OfficeGuid));
            Assert.True(this.facade.CompanyOfficeExists(this.companyId, lab.OfficeGuid));
            Assert.False(this.facade.PersonExists(Guid.NewGuid()));

            // The GetXByGuid calls fill the object passed in, matched on its Guid within the given
            // company.
            InsurancePlan planFill = new InsurancePlan { Guid = plan.Guid };
            this.facade.GetInsuranceProviderByGuid(this.companyId, planFill);
            Assert.Equal(plan.Id, planFill.Id);
            Physician physicianFill = new Physician();
            physicianFill.AssociatedPerson.GUID = physician.AssociatedPerson.GUID;
            this.facade.GetPhysicianByGuid(this.companyId, physicianFill);
            Assert.Equal("Guid", physicianFill.AssociatedPerson.LastName);
            Office labFill = new Office { OfficeGuid = lab.OfficeGuid };
            this.facade.GetSleepLabByGuid(this.companyId, labFill);
            Assert.Equal(lab.Name, labFill.Name);
            Office officeFill = new Office { OfficeGuid = lab.OfficeGuid };
            // Under another company the lab is not found, so the Office stays unfilled with Id 0.
            this.facade.GetOfficeByGuid(otherCompany, officeFill);
            Assert.Equal(0, officeFill.Id);
        }

        [Fact]
        public void CompanyRecordChecks_AnswerForTheirOwnKindOfRecord()
        {
            int otherCompany = NewCompany().Id;
            Reminder reminder = new Reminder { ReminderText = "Call", DueDate = DateTime.Today };
            ReminderFacade.Factory().InsertReminder(reminder, "someone", this.companyId);
            // InsertReminder sets ReminderId. The reminder's Guid is read from its table row.
            Guid reminderGuid = Db.Reminders.Single(r => r.ReminderId == reminder.ReminderId).ReminderGuid;
            InteractionData interaction = new InteractionData { PatientID = NewPatient(this.officeId, 0, 0) };
            PatientFacade.Factory().AddInteraction(interaction, "someone", this.companyId);
            Guid noteGuid = Guid.NewGuid();
            Note note = new Note { PatientID = interaction.PatientID, Text = "Seen", NoteGUID = noteGuid };
#pragma warning disable 618
            PatientFacade.Factory().AddNote(note);
#pragma warning restore 618

            Assert.True(this.facade.CompanyReminderExists(this.companyId, reminderGuid));
            Assert.False(this.facade.CompanyReminderExists(otherCompany, reminderGuid));
            // A reminder's Guid does not count as a note. Each check looks only in its own kind of
            // record.
            Assert.False(this.facade.CompanyNoteExists(this.companyId, reminderGuid));
            Assert.True(this.facade.CompanyNoteExists(this.companyId, noteGuid));
            Assert.False(this.facade.CompanyNoteExists(otherCompany, noteGuid));
            // AddInteraction leaves the InteractionGUID on the object, and only its own company
            // sees it.
            Assert.True(this.facade.CompanyInteractionExists(this.companyId, interaction.InteractionGUID));
            Assert.False(this.facade.CompanyInteractionExists(otherCompany, interaction.InteractionGUID));
        }

        [Fact]
        public void SetCompanyBackupSettings_SavesOnlyValidSettings()
        {
            ValidationResults invalid = this.facade.SetCompanyBackupSettings(new BackupSettingsData { CompanyId = this.companyId, BackupLocation = "", BackupHour = 24, RetentionDays = 7 });
            Assert.Equal(new[] { "BackupSettingsDataVR_LocationRequired", "BackupSettingsDataVR_HourOutOfRange" }, invalid.Select(r => r.Key));
            // Nothing is saved while any rule fails.
            Assert.DoesNotContain(Db.BackupSettings, b => b.CompanyId == this.companyId);

            Assert.True(this.facade.SetCompanyBackupSettings(new BackupSettingsData { CompanyId = this.companyId, BackupLocation = "/backups", BackupHour = 2, RetentionDays = 7 }).IsValid);
            Assert.Equal("/backups", Db.BackupSettings.Single(b => b.CompanyId == this.companyId).BackupLocation);
        }

        [Fact]
        public void DatabaseVersion_IsTheLastOneApplied()
        {
            string version = this.facade.GetCurrentDatabaseVersion();
            Assert.False(string.IsNullOrEmpty(version));
            Assert.True(this.facade.GetDatabaseVersion(version));
            Assert.False(this.facade.GetDatabaseVersion("0.0.0.1"));
        }

        [Fact]
        public void ExternalIdsAndUserDefinedLists_AreFoundAndSaved()
        {
            Physician physician = NewPhysician("List", Unique("PH"));
            this.facade.AddUnregisteredPhysician(physician);
            int recordId;
            // Within the test's company the lookup returns the physician's Guid and, through
            // recordId, its id. Under another company it gives Guid.Empty and 0.
            Assert.Equal(physician.AssociatedPerson.GUID, this.facade.GetListTypeGUIDByExternalID((int)ListTypes.Physician, physician.ExternalId, out recordId));
            Assert.Equal(physician.AssociatedPerson.Id, recordId);
            Assert.Equal(Guid.Empty, this.facade.GetListTypeGUIDByExternalID((int)ListTypes.Physician, physician.ExternalId, NewCompany().Id, out recordId));
            Assert.Equal(0, recordId);

            string newExternalId = Unique("PH");
            // SavePhysicianList matches the item to the physician by DataID and replaces its
            // External ID, so the old one no longer exists in the company.
            this.facade.SavePhysicianList(new List<EncoreListItem> { new EncoreListItem { DataID = physician.AssociatedPerson.Id, ExternalId = newExternalId } });
            Assert.True(this.facade.ExternalIDExists(newExternalId, (int)ListTypes.Physician));
            Assert.True(this.facade.ExternalIDExists(newExternalId, (int)ListTypes.Physician, this.companyId));
            Assert.False(this.facade.ExternalIDExists(physician.ExternalId, (int)ListTypes.Physician, this.companyId));

            Office lab = NewLab(Unique("LAB"), false);
            this.facade.AddUnregisteredSleepLab(lab);
            // SaveSleepLabList takes the lab's name from DataValue.
            this.facade.SaveSleepLabList(new List<EncoreListItem> { new EncoreListItem { DataID = lab.Id, DataValue = "Listed lab", ExternalId = lab.ExternalId } });
            Assert.Equal("Listed lab", this.facade.GetSleepLab(lab.Id).Name);
            // Sleep labs are found under the Center list type.
            Assert.Equal(lab.OfficeGuid, this.facade.GetListTypeGUIDByExternalID((int)ListTypes.Center, lab.ExternalId, this.companyId, out recordId));

            // The field name is a fresh Guid so that only this test's values match. Saving it
            // twice keeps a single value row holding the later value.
            string field = Guid.NewGuid().ToString();
            this.facade.SetUserDefinedFieldValues("someone", UserFieldDefinitionEntity.Physician, physician.AssociatedPerson.Id, new Dictionary<string, object> { { field, "A" } });
            this.facade.SetUserDefinedFieldValues("someone", UserFieldDefinitionEntity.Physician, physician.AssociatedPerson.Id, new Dictionary<string, object> { { field, "B" } });
            Assert.Equal("B", Db.UserDefinedFieldValues.Single(v => v.FieldGuid == field).Value);
        }

        [Fact]
        public void EntitySettings_AreSavedResolvedUpTheHierarchyAndReset()
        {
            int labOffice = NewOffice(this.companyId, OfficeTypes.SleepLab, false);
            IEnumerable<Encore.DataContainers.Entity.EntitySettingDefinition.SettingDefinition> nhs = EntitySettingDefinitions.OneAsMany(EntitySettingDefinitions.UseNHSNumber);
            // With nothing saved, the office gets the setting from the Application level, with the
            // value false.
            EntitySetting inEffect = this.facade.GetEntitySettings(nhs, EntityHierarchyLevel.Office, labOffice, false).GetSettingByDefinition(EntitySettingDefinitions.UseNHSNumber);
            Assert.Equal(EntityHierarchyLevel.Application, inEffect.Level);
            Assert.False(inEffect.GetValue<bool>());

            EntitySettings company = new EntitySettings();
            // The company sets true and the office sets false, so the office value is the one that
            // must win.
            company.Add(new EntitySetting(EntitySettingDefinitions.UseNHSNumber, EntityHierarchyLevel.Company, this.companyId, true));
            company.Add(new EntitySetting(EntitySettingDefinitions.PCMAcceptConnections, EntityHierarchyLevel.Company, this.companyId, true));
            Assert.True(this.facade.SaveEntitySettings(company).IsValid);
            EntitySettings office = new EntitySettings();
            office.Add(new EntitySetting(EntitySettingDefinitions.UseNHSNumber, EntityHierarchyLevel.Office, labOffice, false));
            Assert.True(this.facade.SaveEntitySettings(office).IsValid);

            // Asking for every level lists the setting from the office upwards: office first, then
            // company, then application.
            EntitySettings all = this.facade.GetEntitySettings(nhs, EntityHierarchyLevel.Office, labOffice, true);
            Assert.Equal(new[] { EntityHierarchyLevel.Office, EntityHierarchyLevel.Company, EntityHierarchyLevel.Application }, all.Select(s => s.Level).ToArray());
            Assert.False(all.GetSettingByDefinition(EntitySettingDefinitions.UseNHSNumber).GetValue<bool>());
            // PCMAcceptConnections was saved only for the company, and it is read back as true for
            // the company.
            Assert.True(this.facade.GetEntitySettingsInEffectForCompany(EntitySettingDefinitions.OneAsMany(EntitySettingDefinitions.PCMAcceptConnections), this.companyId)
                .GetSettingByDefinition(EntitySettingDefinitions.PCMAcceptConnections).GetValue<bool>());

            // Resetting the office level drops its value, so the company's true shows through.
            this.facade.ResetEntitySettings(nhs, EntityHierarchyLevel.Office, labOffice);
            EntitySetting afterReset = this.facade.GetEntitySettings(nhs, EntityHierarchyLevel.Office, labOffice, false).GetSettingByDefinition(EntitySettingDefinitions.UseNHSNumber);
            Assert.Equal(EntityHierarchyLevel.Company, afterReset.Level);
            Assert.True(afterReset.GetValue<bool>());

            EntitySettings wrongType = new EntitySettings();
            // A string value for a boolean setting fails validation with this key.
            wrongType.Add(new EntitySetting(EntitySettingDefinitions.UseNHSNumber, EntityHierarchyLevel.Company, this.companyId, "yes"));
            Assert.Equal("EntitySettingsVR_ValueInvalid", this.facade.SaveEntitySettings(wrongType).Single().Key);
        }

        [Fact]
        public void PatientSetting_FallsBackToItsOfficeThenItsCompanyThenTheDefault()
        {
            int patientId = NewPatient(this.officeId, 0, 0);
            var nhs = EntitySettingDefinitions.OneAsMany(EntitySettingDefinitions.UseNHSNumber);
            Func<EntitySetting> inEffect = () => this.facade.GetEntitySettingsInEffectForPatient(nhs, patientId).GetSettingByDefinition(EntitySettingDefinitions.UseNHSNumber);
            Assert.Equal(EntityHierarchyLevel.Application, inEffect().Level);

            // Each pass saves one level lower down and expects it to take effect with its own
            // value: Company true, then Office false, then Patient true.
            var expected = new[]
            {
                Tuple.Create(EntityHierarchyLevel.Company, this.companyId, true),
                Tuple.Create(EntityHierarchyLevel.Office, this.officeId, false),
                Tuple.Create(EntityHierarchyLevel.Patient, patientId, true)
            };
            foreach (var level in expected)
            {
                EntitySettings settings = new EntitySettings();
                settings.Add(new EntitySetting(EntitySettingDefinitions.UseNHSNumber, level.Item1, level.Item2, level.Item3));
                this.facade.SaveEntitySettings(settings);
                Assert.Equal(level.Item1, inEffect().Level);
                Assert.Equal(level.Item3, inEffect().GetValue<bool>());
            }
            // Four entries: patient, office, company and application.
            Assert.Equal(4, this.facade.GetEntitySettings(nhs, EntityHierarchyLevel.Patient, patientId, true).Count());
        }

        [Fact]
        public void ApplicationLevelSettings_CannotBeResetOrChanged()
        {
            var nhs = EntitySettingDefinitions.OneAsMany(EntitySettingDefinitions.UseNHSNumber);
            // Resetting at the Application level throws.
            Assert.Throws<Encore.Exception.ArgumentException>(() => this.facade.ResetEntitySettings(nhs, EntityHierarchyLevel.Application, 0));

            // The in-effect set for a new company holds only the application default. Saving it
            // back after a change throws, and the default stays false.
            EntitySettings defaults = this.facade.GetEntitySettingsInEffectForCompany(nhs, this.companyId);
            defaults.Single().Value = true;
            Assert.Throws<Encore.Exception.ArgumentException>(() => this.facade.SaveEntitySettings(defaults));
            Assert.False(this.facade.GetEntitySettingsInEffectForCompany(nhs, this.companyId).Single().GetValue<bool>());
        }

        [Fact]
        public void PatientGroups_AreAddedUpdatedAndDeleted_AndPasswordsExpired()
        {
            PatientGroup group = new PatientGroup { Name = Unique("Group") };
            Assert.Equal(DBOperationStatus.Success, this.facade.AddPatientGroup(group));
            // A second group with the same name is refused as DuplicateName.
            Assert.Equal(DBOperationStatus.DuplicateName, this.facade.AddPatientGroup(new PatientGroup { Name = group.Name }));
            group.Description = "Night shift";
            Assert.Equal(DBOperationStatus.Success, this.facade.UpdatePatientGroupInformation(group));
            Assert.Equal("Night shift", this.facade.GetPatientGroup(group.ID).Description);
            this.facade.DeletePatientGroupInformation(group.ID);
            // After deletion the read by id gives null.
            Assert.Null(this.facade.GetPatientGroup(group.ID));

            // Two users are created in different companies. Expiring passwords by company must set
            // PasswordExpired only on this company's user.
            UserRow user = new UserRow { UserName = Unique("login"), CompanyId = this.companyId };
            UserRow otherUser = new UserRow { UserName = Unique("login"), CompanyId = NewCompany().Id };
            Db.InsertUser(user);
            Db.InsertUser(otherUser);
            this.facade.ExpireAllUserPasswordsByCompany(this.companyId);
            Assert.True(Db.Users.Single(u => u.Id == user.Id).PasswordExpired);
            Assert.False(Db.Users.Single(u => u.Id == otherUser.Id).PasswordExpired);
        }
    }
}
