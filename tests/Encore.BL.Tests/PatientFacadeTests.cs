/*
 * Exercises PatientFacade end to end against the Db tables: each test seeds rows through
 * AddPatient or straight into Db, calls facade methods, then checks both the return values and the
 * rows left behind. The constructor builds a separate company, DME office, office user and
 * clinician per test and installs the user's identity as the thread principal, so facade calls run
 * as that user. J14 relies on the returned identity being the live principal when it toggles the
 * group filter. Tests that write settings or assignments also check that failed adds leave no
 * rows.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Encore.BL.Security;
using Encore.DAL.Publisher.Events;
using Encore.DAL.SQLServer;
using Encore.DAL.SQLServer.Prescription;
using Encore.DataContainers;
using Encore.DataContainers.BusinessUnits;
using Encore.DataContainers.Communications;
using Encore.DataContainers.CustomQuestionnaire;
using Encore.DataContainers.Entity;
using Encore.DataContainers.Entity.EntitySettingDefinition;
using Encore.DataContainers.People;
using Encore.DataContainers.Prescription;
using Encore.DataContainers.Security;
using Encore.EDI.DataContainers;
using Encore.Exception;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using Xunit;
using static Encore.BL.Tests.TestPrincipal;

#pragma warning disable 618 // UpdatePatient is obsolete but public (J15)

namespace Encore.BL.Tests
{
    /// <summary>
    /// Patient jobs J14-J27 through PatientFacade.Factory().
    /// </summary>
    public class PatientFacadeTests
    {
        /// <summary>
        /// Read through a property, so each use goes through PatientFacade.Factory() rather than
        /// one facade being held across a test.
        /// </summary>
        private static PatientFacade Facade { get { return PatientFacade.Factory(); } }

        /// <summary>
        /// xUnit builds a new class instance for each test, so every test gets its own company,
        /// office, users and identity from the constructor.
        /// </summary>
        private readonly Company company;
        private readonly int officeId;
        private readonly UserRow user;
        private readonly UserRow clinician;
        /// <summary>
        /// Same object as the thread principal's identity (asserted in J14), so changing its flags
        /// changes what later facade calls run with.
        /// </summary>
        private readonly EncoreIdentity identity;

        /// <summary>A fresh company with a DME office, a signed-in office user and a clinician.</summary>
        public PatientFacadeTests()
        {
            company = NewCompany();
            officeId = NewOffice(company.Id, OfficeTypes.DME);
            user = NewUser(company.Id, officeId);
            clinician = NewUser(company.Id, officeId);
            // Must come after the users exist because it takes the office user's name and id;
            // facade calls in this class run under this OfficeAdmin identity.
            identity = TestPrincipal.Set(user.UserName, user.Id, company.Id, officeId, OfficeTypes.DME, EncoreRoleType.OfficeAdmin);
        }

        /// <summary>
        /// Builds an unsaved patient in the test's DME office; a null lastName gets a Unique one
        /// and clinicianId is passed through as given, 0 included.
        /// </summary>
        private Patient NewPatient(string lastName = null, int clinicianId = 0)
        {
            // Both ids come from Unique so that J17 and J23 can look a single patient up by GovtID
            // or CompanyPatientId.
            Patient patient = new Patient { CompanyPatientId = Unique("UUID"), GovtID = Unique("G") };
            patient.AssociatedPerson.FirstName = "Pat";
            patient.AssociatedPerson.LastName = lastName ?? Unique("Last");
            patient.DmeOffice.Id = officeId;
            patient.PrimaryClinician.AssociatedPerson.Id = clinicianId;
            return patient;
        }

        /// <summary>
        /// Saves through the settings-free AddPatient overload and fails the test at once if it
        /// returns false; change lets a caller set fields such as SleepLab or SleepDoc before the
        /// save.
        /// </summary>
        private Patient AddPatient(string lastName = null, int clinicianId = 0, Action<Patient> change = null)
        {
            Patient patient = NewPatient(lastName, clinicianId);
            if (change != null) change(patient);
            ValidationResults results;
            Assert.True(Facade.AddPatient(patient, null, out results));
            return patient;
        }

        /// <summary>
        /// Single throws when the id has no row or more than one, so a missing or duplicated
        /// patient fails the test here.
        /// </summary>
        private static PatientRow Row(int id) { return Db.Patients.Single(r => r.Id == id); }

        /// <summary>
        /// An int setting definition with a fresh name and default 0, placed at the given level and
        /// entity and holding the value 5.
        /// </summary>
        private static EntitySetting Setting(EntityHierarchyLevel level, int entityId)
        {
            return new EntitySetting(new SettingDefinition(Unique("S"), typeof(int), 0), level, entityId, 5);
        }

        /// <summary>
        /// Adds a patient with a group, a clinician and two settings, then checks that the new id
        /// is written back to the patient, its person and the patient-level setting whose EntityId
        /// was 0, while the company-level setting keeps the company id. The clinician gets a
        /// UserPatients row.
        /// </summary>
        [Fact]
        public void J14_AddPatient_StoresPatientSettingsAssignmentsAndGroups()
        {
            // With the flag on, the detail read at 99 returns the one group added here; after it
            // is switched off, the same read returns none.
            identity.IsPatientGroupFilterEnabled = true;
            Db.PatientGroups.Add(new Database.PatientGroupRow { Id = Db.NextIdentity("PatientGroups"), CompanyId = company.Id, Name = Unique("G") });
            Patient patient = NewPatient(clinicianId: clinician.Id);
            patient.PatientGroups.Add(new PatientGroup { ID = Db.PatientGroups.Last().Id });
            EntitySetting patientLevel = Setting(EntityHierarchyLevel.Patient, 0);
            EntitySetting companyLevel = Setting(EntityHierarchyLevel.Company, company.Id);
            EntitySettings settings = new EntitySettings { patientLevel, companyLevel };
            ValidationResults results;

            Assert.True(Facade.AddPatient(patient, settings, out results));

            Assert.True(patient.PatientID > 0);
            Assert.Equal(patient.PatientID, patient.AssociatedPerson.Id);
            Assert.Equal(patient.PatientID, patientLevel.EntityId);
            Assert.Equal(company.Id, companyLevel.EntityId);
            Assert.Contains(Db.EntitySettingValues, r => r.Level == EntityHierarchyLevel.Patient && r.EntityId == patient.PatientID);
            Assert.Contains(Db.UserPatients, a => a.PatientId == patient.PatientID && a.UserId == clinician.Id);
            Assert.Single(Facade.GetPatientDetail(patient.PatientID, user.UserName).PatientGroups);
            identity.IsPatientGroupFilterEnabled = false;
            // Confirms the mutated identity is the one installed on the thread, so the reads below
            // see the flag off.
            Assert.Same(identity, System.Threading.Thread.CurrentPrincipal.Identity);
            // The data-access object resolved from DIContext also returns zero groups, so the
            // empty list is not only produced at the facade level.
            Assert.Equal(0, ((Encore.DAL.Interface.IPatientDataAccess)Encore.DI.DIContext.GetObject("PatientDataAccess")).GetPatientDetail(patient.PatientID, user.UserName).PatientGroups.Count);
            Assert.False(((Encore.DataContainers.Security.EncoreIdentity)System.Threading.Thread.CurrentPrincipal.Identity).IsPatientGroupFilterEnabled);
            Assert.Equal(new string[0], Facade.GetPatientDetail(patient.PatientID, user.UserName).PatientGroups.Select(g => g.Name + g.ID));
            Assert.Empty(Facade.GetPatientDetail(patient.PatientID, user.UserName).PatientGroups);

            // The import overload takes a user name and company id instead of settings and
            // ValidationResults; the stored company id must still match.
            Patient imported = NewPatient();
            Facade.AddPatient(imported, user.UserName, company.Id);
            Assert.Equal(company.Id, Facade.GetPatientCompanyId(imported.PatientID));
        }

        /// <summary>
        /// Either an empty last name or a setting whose value "not an int" doesn't fit its int
        /// definition must make AddPatient return false with invalid results and leave the patient
        /// count unchanged.
        /// </summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void J14_AddPatient_Invalid_SavesNothing(bool invalidPatient)
        {
            Patient patient = NewPatient();
            if (invalidPatient) patient.AssociatedPerson.LastName = "";
            EntitySettings settings = new EntitySettings();
            if (!invalidPatient) settings.Add(new EntitySetting(new SettingDefinition("X", typeof(int), 0), EntityHierarchyLevel.Patient, 0, "not an int"));
            int before = Db.Patients.Count;
            ValidationResults results;

            Assert.False(Facade.AddPatient(patient, settings, out results));

            Assert.False(results.IsValid);
            Assert.Equal(before, Db.Patients.Count);
        }

        /// <summary>
        /// An Application-level setting makes AddPatient throw Encore.Exception.ArgumentException;
        /// afterwards neither the patient row (matched by its unique last name) nor the clinician
        /// assignment may exist, so the work done before the throw is rolled back.
        /// </summary>
        [Fact]
        public void J14_AddPatient_FailureRollsBack()
        {
            Patient patient = NewPatient(clinicianId: clinician.Id);
            EntitySettings settings = new EntitySettings { Setting(EntityHierarchyLevel.Application, 0) };
            ValidationResults results;

            Assert.Throws<Encore.Exception.ArgumentException>(() => Facade.AddPatient(patient, settings, out results));

            Assert.DoesNotContain(Db.Patients, r => r.Patient.AssociatedPerson.LastName == patient.AssociatedPerson.LastName);
            Assert.DoesNotContain(Db.UserPatients, a => a.UserId == clinician.Id);
        }

        /// <summary>
        /// While the clinician id is unchanged, UpdatePatient keeps the extra assignment to other;
        /// once it changes, the patient's assignments are replaced by exactly one, to the new
        /// clinician.
        /// </summary>
        [Fact]
        public void J15_UpdatePatient_ReassignsOnlyWhenAUserChanged()
        {
            Patient patient = AddPatient(clinicianId: clinician.Id);
            UserRow other = NewUser(company.Id, officeId);
            Facade.AssignPatientToUser(patient.PatientID, other.Id);
            ValidationResults results;

            Assert.True(Facade.UpdatePatient(patient, new EntitySettings(), 0, 0, 0, out results));
            Assert.Contains(Db.UserPatients, a => a.PatientId == patient.PatientID && a.UserId == other.Id);

            UserRow newClinician = NewUser(company.Id, officeId);
            patient.PrimaryClinician.AssociatedPerson.Id = newClinician.Id;
            Assert.True(Facade.UpdatePatient(patient, new EntitySettings(), 0, 0, 0, out results));
            Assert.Equal(new[] { newClinician.Id }, Db.UserPatients.Where(a => a.PatientId == patient.PatientID).Select(a => a.UserId));
            Assert.Equal(newClinician.Id, Facade.GetClinicianByPatientID(patient.PatientID).AssociatedPerson.Id);
        }

        /// <summary>
        /// Seeds a sleep doctor and a start-of-day hour, then checks that demographics, summary,
        /// time-zone and notification reads agree: facility name from the office row, the clinician
        /// from the add, and Read access for the office user.
        /// </summary>
        [Fact]
        public void J16_DetailDemographicsAndNotificationDetails()
        {
            Db.Physicians.Add(new Database.PhysicianRow { Id = Db.NextIdentity("Persons"), CompanyId = company.Id, FirstName = "Doc", LastName = Unique("D") });
            Patient patient = AddPatient(null, clinician.Id, p => p.SleepDoc.AssociatedPerson.Id = Db.Physicians.Last().Id);
            // Written after the add, so 14 can only come back from the stored row.
            Row(patient.PatientID).StartOfDayHour = 14;

            PatientDemographics demographics = Facade.GetPatientDemographics(patient.PatientID);
            Assert.Equal(Db.Offices.Single(o => o.Id == officeId).Name, demographics.FacilityName);
            Assert.Equal(-6, demographics.TimeZoneOffset);
            Assert.Equal(clinician.Id, demographics.ClinicianID);
            Assert.Equal(demographics.FacilityName, Facade.GetPatientSummary(patient.PatientID).FacilityName);
            Assert.Equal(patient.SleepDoc.AssociatedPerson.Id, Facade.GetSleepDoctorByPatientId(patient.PatientID).AssociatedPerson.Id);
            Assert.Equal(AccessLevelTypes.Read, Facade.GetUserAccessLevelByPatientID(user.UserName, patient.PatientID));
            Assert.Equal(14, Facade.GetPatientStartOfDayHour(patient.PatientID));
            Assert.Equal(-6, Facade.GetPatientTimeZone(patient.PatientID).TimeZoneOffset);
            Assert.Equal(AccessLevelTypes.Read, Facade.GetPatientDetailWAccessLvl(patient.PatientID, user.UserName).AccessLevel);
            Assert.Equal(new[] { patient.PatientID }, Facade.GetPatientsAssignedToPhysician(patient.SleepDoc.AssociatedPerson.Id).Select(i => i.DataID));
            int hour = 0; double offset = 0; string clinicianName = null;
            // The ref arguments start as 0, 0 and null, so the asserts below prove the call filled
            // them in.
            Facade.GetPatientDetailsForNotifications(patient.PatientID, ref hour, ref offset, ref clinicianName);
            Assert.Equal(clinician.UserName, clinicianName);
            Assert.Equal(-6, offset);
        }

        [Fact]
        public void J17_ListsAndSearches()
        {
            string prefix = Unique("Z");
            Patient a = AddPatient(prefix + "a");
            Patient b = AddPatient(prefix + "b");
            Facade.InactivatePatient(b.PatientID);
            Assert.Empty(Facade.GetInteractionReportsByPatient(b.PatientID));
            int count;

            IList<PatientUsage> page = Facade.GetPatientList(PatientSearchType.LastName, FilterType.All, prefix, 1, 1, "FullName", "Descending", out count);
            Assert.Equal(2, count);
            Assert.Equal(b.PatientID, page.Single().PatientID);
            Assert.Equal(1, Facade.GetPatientListCounts(PatientSearchType.LastName, FilterType.Active, prefix));

            Patient found;
            Assert.True(Facade.PatientExists(a.GovtID, out found));
            Assert.Equal(a.PatientID, found.PatientID);

            // The serial number is just the prefix, so the search can match only this download
            // row.
            Db.DeviceDownloads.Add(new Database.DeviceDownloadRow { PatientId = a.PatientID, SerialNumber = prefix, DownloadDate = DateTime.UtcNow });
            List<PatientInfo> infos;
            Assert.True(Facade.GetPatientsByDeviceSerialNumber(prefix, out infos));
            Assert.Equal(a.PatientID, infos.Single().PatientID);

            Db.Physicians.Add(new Database.PhysicianRow { Id = Db.NextIdentity("Persons"), CompanyId = company.Id, FirstName = "P", LastName = prefix });
            // The physician result's FullName is last name, comma, first name: prefix + ", P".
            Assert.Equal(prefix + ", P", Facade.GetPatientPhysicianSearchResults(prefix, 1, 10, "FullName", "Ascending", out count).Single().FullName);
            Db.PatientGroups.Add(new Database.PatientGroupRow { Id = Db.NextIdentity("PatientGroups"), CompanyId = company.Id, Name = prefix });
            Assert.Single(Facade.GetPatientGroupSearchResults(prefix, 1, 10, "Name", "Ascending", out count));
        }

        /// <summary>
        /// A DME office user finds both patients of the company, while a sleep-lab user of the same
        /// company finds only the patient whose SleepLab is that lab.
        /// </summary>
        [Fact]
        public void J17_SearchPatients_InternalForDmeUsers_ExternalOtherwise()
        {
            int labId = NewOffice(company.Id, OfficeTypes.SleepLab);
            UserRow labUser = NewUser(company.Id, labId);
            Patient sent = AddPatient(change: p => p.SleepLab.Id = labId);
            AddPatient();
            int found = 0;

            Facade.SearchPatients(PatientSearchType.LastName, UserFacade.Factory().GetProfile(user.UserName), 1, 50, null, 0, true, out found, null);
            Assert.Equal(2, found);
            List<PatientSearchResults> external = Facade.SearchPatients(PatientSearchType.LastName, UserFacade.Factory().GetProfile(labUser.UserName), 1, 50, null, 0, true, out found, null);
            Assert.Equal(sent.PatientID, external.Single().PatientID);
        }

        /// <summary>
        /// Inactivates then activates with the interaction flag set. The activation is stored as a
        /// PatientActiveData interaction by the signed-in user under the company, and the count of
        /// 2 covers the PatientActivationStatusChangedEvent entries for the patient's GUID across
        /// both status changes.
        /// </summary>
        [Fact]
        public void J18_ActivateWithInteraction_RecordsInteractionAndPublishesEvent()
        {
            Patient patient = AddPatient();
            Facade.InactivatePatient(patient.PatientID, true);
            Assert.False(Row(patient.PatientID).Active);

            Facade.ActivatePatient(patient.PatientID, true);

            Assert.True(Row(patient.PatientID).Active);
            InteractionData active = Facade.GetInteractionReportsByPatient(patient.PatientID).OfType<PatientActiveData>().Single();
            Assert.Equal(user.Id, active.CreatedByPersonID);
            Assert.Equal(company.Id, Facade.GetPatientActivationInteraction(active.InteractionID).InteractionCompanyID);
            Assert.Equal(2, Db.PublishedEvents.Select(e => e.Event).OfType<PatientActivationStatusChangedEvent>().Count(e => e.PatientGuid == patient.GUID));
        }

        /// <summary>
        /// A contact without ContactTypeID fails validation; a typed one passes and is saved, and
        /// the three AddPatientContact overloads each add one more, giving 4. Filtering by the
        /// imported contact's InteractionID yields only that contact, created by the user named in
        /// the call.
        /// </summary>
        [Fact]
        public void J19_Contacts()
        {
            Patient patient = AddPatient();
            Assert.False(Facade.AddContactWithValidation(new ContactData { PatientID = patient.PatientID }).IsValid);
            Assert.True(Facade.AddContactWithValidation(new ContactData { PatientID = patient.PatientID, ContactTypeID = 1 }).IsValid);
            ContactData imported = new ContactData { PatientID = patient.PatientID, ContactTypeID = 2 };
            Facade.AddPatientContact(imported, user.UserName, company.Id);
            Facade.AddPatientContact(new ContactData { PatientID = patient.PatientID, ContactTypeID = 3 });
            Facade.AddPatientContact(new ContactData { PatientID = patient.PatientID, ContactTypeID = 4 }, company.Id);

            Assert.Equal(4, Facade.GetContactsByPatient(patient.PatientID).Count);
            Assert.Equal(user.Id, Facade.GetContactsByPatient(patient.PatientID, imported.InteractionID).Single().CreatedByPersonID);
        }

        /// <summary>
        /// A note with no author fails validation. Authors go in by id only; GetNotes returns them
        /// with last names filled in, including an outsider who exists only in Persons, and a
        /// ClinicianNote's recipient is filled the same way.
        /// </summary>
        [Fact]
        public void J20_Notes_AuthorsResolved()
        {
            Patient patient = AddPatient();
            Assert.False(Facade.AddNoteWithValidation(new Note { PatientID = patient.PatientID, Text = "x" }).IsValid);
            PersonData outsider = new PersonData { Id = Db.NextIdentity("Persons"), FirstName = "Ext", LastName = Unique("E") };
            Db.Persons.Add(outsider);
            Facade.AddNoteWithValidation(new Note { PatientID = patient.PatientID, Text = "private", Author = new Person { Id = outsider.Id } });
            ClinicalUser recipient = new ClinicalUser();
            recipient.AssociatedPerson.Id = clinician.Id;
            Facade.AddNoteWithValidation(new ClinicianNote { PatientID = patient.PatientID, Text = "to clinician", Author = new Person { Id = user.Id }, Recipient = recipient });

            IList<Note> notes = Facade.GetNotes(patient.PatientID);

            Assert.Equal(outsider.LastName, notes.Single(n => n.Text == "private").Author.LastName);
            ClinicianNote note = (ClinicianNote)notes.Single(n => n.Type == NoteType.CLINICIAN);
            Assert.Equal(user.LastName, note.Author.LastName);
            Assert.Equal(clinician.LastName, note.Recipient.AssociatedPerson.LastName);
        }

        /// <summary>
        /// Each questionnaire kind is added once. Lookups by interaction id are per kind: the FOSQ
        /// id finds the FOSQ but no ESS. The custom part answers a version-2 template, gets
        /// TemplateNotFound for id -1, and reads the answer and template version back through the
        /// saved interaction.
        /// </summary>
        [Fact]
        public void J21_Questionnaires()
        {
            Patient patient = AddPatient();
            FOSQData fosq = new FOSQData { PatientID = patient.PatientID };
            Facade.AddFOSQ(fosq);
            ShortFOSQData shortFosq = new ShortFOSQData { PatientID = patient.PatientID };
            Facade.AddShortFOSQ(shortFosq);
            Facade.AddESS(new ESSData { PatientID = patient.PatientID });
            Facade.AddFollowUp(new FollowUpFormData { PatientID = patient.PatientID });
            Assert.Single(Facade.GetFOSQuestionnaires(patient.PatientID, fosq.InteractionID));
            Assert.Empty(Facade.GetESSQuestionnaires(patient.PatientID, fosq.InteractionID));
            Assert.Single(Facade.GetESSQuestionnaires(patient.PatientID));
            Assert.Single(Facade.GetShortFOSQuestionnaires(patient.PatientID, shortFosq.InteractionID));
            Assert.Single(Facade.GetFollowUpQuestionnaires(patient.PatientID));

            CustomQuestionnaire template = new CustomQuestionnaire { QuestionnaireTemplateID = Db.NextIdentity("QuestionnaireTemplates"), Name = Unique("T"), Version = 2, Active = true, CompanyId = company.Id };
            Db.QuestionnaireTemplates.Add(template);
            Db.QuestionnaireQuestions.Add(new CustomQuestion { QuestionID = Db.NextIdentity("QuestionnaireQuestions"), QuestionnaireTemplateID = template.QuestionnaireTemplateID, QuestionText = "Q?" });
            string name; int version;
            List<CustomQuestion> questions = Facade.GetQuestionnaireQuestionsAndTemplateInfo(template.QuestionnaireTemplateID, out name, out version);
            Assert.Equal(template.Name, name);
            questions[0].Answer = "yes";

            Assert.Equal(CustomQuestionnaireSaveStatus.Success, Facade.SaveQuestionnaireResponses(template.QuestionnaireTemplateID, patient.PatientID, questions, DateTime.UtcNow));
            Assert.Equal(CustomQuestionnaireSaveStatus.TemplateNotFound, Facade.SaveQuestionnaireResponses(-1, patient.PatientID, questions, DateTime.UtcNow));

            CustomQuestionnaireInteractionData saved = Facade.GetCustomQuestionnaires(patient.PatientID).Single();
            Assert.Single(Facade.GetCustomQuestionnaires(patient.PatientID, saved.InteractionID));
            CustomQuestionnaireInteractionData info;
            Facade.GetQuestionnaireResponsesByInteraction(saved.InteractionID, out questions, out info);
            Assert.Equal("yes", questions.Single().Answer);
            Assert.Equal(2, info.TemplateVersion);
        }

        /// <summary>
        /// A 400x300 PNG goes in and the stored photo decodes as 80 wide by 100 high, so the
        /// source's 4:3 shape is not kept.
        /// </summary>
        [Fact]
        public void J22_Photo_StoredAsThumbnail()
        {
            Patient patient = AddPatient();
            Facade.SetPatientPhoto(patient.PatientID, Png(400, 300), user.UserName, company.Id);

            // GetPatientPhoto returns object; it is cast to byte[] and decoded so the size check
            // is on the actual image.
            using (Image stored = Image.FromStream(new MemoryStream((byte[])Facade.GetPatientPhoto(patient.PatientID))))
            {
                Assert.Equal(new Size(80, 100), stored.Size);
            }
        }

        /// <summary>
        /// Covers interaction lookups by GUID and patient id, UUID and GUID conversions, which must
        /// round-trip. A company id 1000 above the test's own must not own the GUID, and 987654 is
        /// only an interaction id planted in ComplianceVICs.
        /// </summary>
        [Fact]
        public void J23_J24_InteractionsAndIdentifiers()
        {
            Patient patient = AddPatient();
            PatientInactiveData inactive = new PatientInactiveData { PatientID = patient.PatientID };
            Facade.AddInteraction(inactive, user.UserName, company.Id);
            Assert.Equal(inactive.InteractionID, Facade.GetInteractionIdByGuid(inactive.InteractionGUID));
            Assert.Equal(user.Id, Facade.GetPatientDeActivationInteraction(inactive.InteractionID).CreatedByPersonID);

            Assert.Equal(patient.PatientID, Facade.GetPatientIDByPatientUUID(patient.CompanyPatientId));
            Assert.Equal(patient.CompanyPatientId, Facade.GetPatientUUIDByPatientId(patient.PatientID));
            Assert.Equal(patient.PatientID, Facade.GetPatientIDByGuid(Facade.GetPatientGUIDByID(patient.PatientID)));
            Assert.False(Facade.DoesPatientGuidExistByCompany(patient.GUID, company.Id + 1000));
            Assert.True(Facade.GetPatientByGUID(patient.GUID));
            Db.ComplianceVICs.Add(new Database.ComplianceRow<ComplianceVICInteractionData> { InteractionId = 987654, PatientId = patient.PatientID });
            Assert.Equal(patient.PatientID, Facade.GetPatientIDByInteractionID(987654));
        }

        /// <summary>
        /// A sleep-lab patient with a clinician and insurer 4242 must appear in each assignment
        /// list. TransferPatient moves it from clinician to other, which changes both
        /// GetClinicianByPatientID and other's patient list; the usage update stores 21 days; the
        /// last serial comes from a saved DeviceRx record.
        /// </summary>
        [Fact]
        public void J25_AssignmentsTransferUsageAndDeviceSerial()
        {
            int labId = NewOffice(company.Id, OfficeTypes.SleepLab);
            Patient patient = AddPatient(null, clinician.Id, p => p.SleepLab.Id = labId);
            Db.PatientInsurances.Add(new Database.PatientInsuranceRow { PatientId = patient.PatientID, InsuranceProviderId = 4242 });

            Assert.Single(Facade.GetPatientsAssignedToSleepLab(labId));
            Assert.Contains(Facade.GetPatientsAssignedToOffice(officeId), i => i.DataID == patient.PatientID);
            Assert.Contains(Facade.GetPatientsAssignedToCompany(), i => i.DataID == patient.PatientID);
            Assert.Contains(Facade.GetPatientsAssignedToInsuranceProvider(4242), i => i.DataID == patient.PatientID);

            UserRow other = NewUser(company.Id, officeId);
            Facade.TransferPatient(patient.PatientID, clinician.Id, other.Id);
            Assert.Equal(other.Id, Facade.GetClinicianByPatientID(patient.PatientID).AssociatedPerson.Id);
            Assert.Contains(Facade.GetPatientList(other.UserName), i => i.DataID == patient.PatientID);

            Facade.UpdatePatientUsageScore(patient.PatientID, 21, 70f);
            Assert.Equal(21, Row(patient.PatientID).UsageDays);

            new DeviceRxDataAccess().Save(new DeviceRxData { PatientID = patient.PatientID, Equipment = new EquipmentData { SerialNumber = "SN-" + patient.PatientID } });
            Assert.Equal("SN-" + patient.PatientID, Facade.GetLastDeviceSNByPatient(patient.PatientID));
        }

        /// <summary>
        /// The loop writes each raw status 0 to 11 and expects the enum member with the same
        /// number, so EDIJobStatus must keep that order. The loop leaves 11, which the by-id read
        /// returns as Suspended, and 12 throws EncoreNetException.
        /// </summary>
        [Fact]
        public void J26_EdiStatus_MapsInOrder_InvalidThrows()
        {
            Patient patient = AddPatient();
            for (int status = 0; status <= 11; status++)
            {
                Row(patient.PatientID).EDIStatus = status;
                Assert.Equal(status, (int)Facade.GetEDIStatusByGuid(patient.GUID));
            }
            Assert.Equal(EDIJobStatus.Suspended, Facade.GetEDIStatusByPatientID(patient.PatientID));
            Row(patient.PatientID).EDIStatus = 12;
            Assert.Throws<EncoreNetException>(() => Facade.GetEDIStatusByGuid(patient.GUID));
        }

        /// <summary>
        /// Stuck rows: lowercase "autocpap" with duration 7, trial mode on and 7 of 7 days used,
        /// showing the mode is matched regardless of case; CPAP check false with continuous and
        /// minimum hours met and 8 of 7 days; and a patient with no Rx. The not-stuck rows use
        /// minimum hours met, mode CPAP, duration 0, 6 of 7 days, CPAP check on, or trial mode off.
        /// </summary>
        [Theory]
        [InlineData("autocpap", 7, true, null, true, null, 7, 7, true)]
        [InlineData("AutoCPAP", 7, true, null, true, true, 7, 7, false)]
        [InlineData("CPAP", 7, true, null, null, null, 7, 7, false)]
        [InlineData("AutoCPAP", 0, true, null, null, null, 7, 7, false)]
        [InlineData("AutoCPAP", 7, true, null, null, null, 6, 7, false)]
        [InlineData("AutoCPAP", 7, true, true, null, null, 7, 7, false)]
        [InlineData("AutoCPAP", 7, true, false, true, true, 8, 7, true)]
        [InlineData("AutoCPAP", 7, false, null, null, null, 7, 7, false)]
        [InlineData(null, 0, true, null, null, null, 7, 7, true)]
        public void J27_StuckInAutoTrial_Rules(string mode, int duration, bool trialMode, bool? cpapCheck, bool? continuous, bool? minimum, int used, int issued, bool expected)
        {
            Patient patient = AddPatient();
            string serial = Unique("SN");
            // Without a mode no Rx is saved; two downloads are added instead, and the status row
            // below matches only the newer one's serial.
            if (mode != null)
            {
                DeviceRxData rx = new DeviceRxData { PatientID = patient.PatientID, Equipment = new EquipmentData { SerialNumber = serial } };
                rx.DeviceRxSettings.Add(new Dictionary<string, DeviceRxSetting>
                {
                    { "Mode", new DeviceRxSetting { Name = "Mode", CurrentValue = mode } },
                    { "AutoTrialDuration", new DeviceRxSetting { Name = "AutoTrialDuration", CurrentValue = duration } }
                });
                new DeviceRxDataAccess().Save(rx);
            }
            else
            {
                Db.DeviceDownloads.Add(new Database.DeviceDownloadRow { PatientId = patient.PatientID, SerialNumber = "old" + serial, DownloadDate = DateTime.UtcNow.AddDays(-9) });
                Db.DeviceDownloads.Add(new Database.DeviceDownloadRow { PatientId = patient.PatientID, SerialNumber = serial, DownloadDate = DateTime.UtcNow });
            }
            // Status rows are keyed by serial number, which links them to the Rx or download rows
            // above.
            Db.DeviceStatuses.Add(new DeviceStatusDataContainer
            {
                SerialNumber = serial, IsInAutoTrialMode = trialMode, IsInCPAPCheckMode = cpapCheck, ContinuousTherapyHoursAchieved = continuous,
                MinimumTherapyHoursAchieved = minimum, AutoTrialRxDaysUsed = used, AutoTrialRxDaysIssued = issued
            });

            // Both method names must give the same answer for every row.
            Assert.Equal(expected, Facade.IsPatientStuckInAutoIQTrial(patient.PatientID));
            Assert.Equal(expected, Facade.IsPatientStuckInAutoTrial(patient.PatientID));
        }

        /// <summary>
        /// A bi-level candidate row with an end date makes the trial reads report not stuck, that
        /// end date and candidacy; setting the active flag then reads back as active true.
        /// </summary>
        [Fact]
        public void J27_TrialStatuses()
        {
            Patient patient = AddPatient();
            DateTime end = new DateTime(2030, 1, 2);
            Db.BiLevelTrials.Add(new Database.BiLevelTrialRow { PatientId = patient.PatientID, Candidate = true, EndDate = end });
            bool stuck; DateTime trialEnd;
            Facade.GetPatientTrialStatuses(patient.PatientID, out stuck, out trialEnd);
            Assert.False(stuck);
            Assert.Equal(end, trialEnd);
            Assert.True(Facade.IsPatatientBiLevelTrialCandidate(patient.PatientID));

            Facade.SetPatientsBiLevelTrialActiveStatus(patient.PatientID, true, company.Id);
            bool candidate; bool? active;
            Facade.GetPatientBiLevelTrialStatuses(patient.PatientID, out candidate, out trialEnd, out active);
            Assert.True(active.Value);
        }
    }
}
