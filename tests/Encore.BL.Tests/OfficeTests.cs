/*
 * Exercises the office, company, user, list, logo and grid business calls by seeding rows straight
 * into the Db tables and then checking what the facades and managers return. Each test creates its
 * own company with NewCompany and uses Unique for names and logins so that names don't collide
 * between tests. SignIn installs an office-admin principal for a chosen company and office. Tests
 * whose results depend on the company, country or office type call SignIn before the call under
 * test. Logo results come back as byte arrays and are decoded with Image so their pixel size and
 * colours can be asserted.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Encore.DAL.SQLServer;
using Encore.DataContainers;
using Encore.DataContainers.BusinessUnits;
using Encore.DataContainers.Entity;
using Encore.DataContainers.People;
using Encore.DataContainers.Security;
using Encore.DataContainers.Settings;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using Xunit;
using static Encore.BL.Tests.TestPrincipal;

namespace Encore.BL.Tests
{
    /// <summary>
    /// Office, company, user, list, logo and grid jobs (J12, J13, J28-J34) through OfficeFacade,
    /// OfficeManagement, PCMManagement, ListFacade and GridManager.
    /// </summary>
    public class OfficeTests
    {
        /// <summary>
        /// Installs an OfficeAdmin principal for the given company and office under a fresh login
        /// and copies the company's ShippedToCountry onto the identity, so country-dependent
        /// results such as the grid columns in J34 follow that company; the identity is returned
        /// for callers that need it.
        /// </summary>
        private static EncoreIdentity SignIn(Company company, int officeId, OfficeTypes officeType = OfficeTypes.DME)
        {
            EncoreIdentity identity = TestPrincipal.Set(Unique("login"), 1, company.Id, officeId, officeType, EncoreRoleType.OfficeAdmin);
            identity.CompanyCountry = company.ShippedToCountry;
            return identity;
        }

        /// <summary>
        /// Builds a DME OfficeDetail for AddOffice, UpdateOffice and AddDMEOffice; ExternalID stays
        /// null unless given and OfficeId is left unset, so update callers assign it afterwards.
        /// </summary>
        private static OfficeDetail Detail(Company company, string name, string externalId = null)
        {
            return new OfficeDetail { CompanyId = company.Id, OfficeName = name, ExternalID = externalId, OfficeType = OfficeTypes.DME };
        }

        /// <summary>
        /// Decodes logo bytes that are returned as object into a Bitmap for size and pixel checks;
        /// the cast throws if the value is not a byte array, and a null value makes the
        /// MemoryStream constructor throw, so null results are checked with Assert.Null instead.
        /// </summary>
        private static Bitmap Image(object bytes)
        {
            return new Bitmap(new MemoryStream((byte[])bytes));
        }

        [Fact]
        public void J12_DropDownListsComeFromTheTables()
        {
            Company company = NewCompany();
            int officeId = NewOffice(company.Id, OfficeTypes.DME);
            SignIn(company, officeId);
            // Each list source gets exactly one row for this company, and the list calls take no
            // company argument, so the single-element expectations below depend on the lists being
            // narrowed to the signed-in company.
            Db.ContactTypes.Add(new Database.ListItemRow { Id = Db.NextIdentity("ContactTypes"), CompanyId = company.Id, Description = "Phone call" });
            Db.ContactReasons.Add(new Database.ListItemRow { Id = Db.NextIdentity("ContactReasons"), CompanyId = company.Id, Description = "Setup" });
            Db.InsuranceProviders.Add(new Database.InsuranceProviderRow { Id = Db.NextIdentity("InsuranceProviders"), CompanyId = company.Id, Name = "Acme" });
            Db.Clinicians.Add(new Database.ClinicianRow { Id = Db.NextIdentity("Persons"), CompanyId = company.Id, FirstName = "Al", LastName = "Able" });
            Db.PatientGroups.Add(new Database.PatientGroupRow { Id = Db.NextIdentity("PatientGroups"), CompanyId = company.Id, Name = "Group A" });
            Db.ReminderGroups.Add(new Database.ReminderGroupRow { ReminderGroupID = Db.NextIdentity("ReminderGroups"), CompanyId = company.Id, Name = "Follow-up" });
            // Passing false creates the lab unregistered, the same flag that puts dme2 under the
            // unregistered filter in J28, yet both sleep lab lists are still expected to include
            // it.
            int labId = NewOffice(company.Id, OfficeTypes.SleepLab, false);
            int physicianId = Db.NextIdentity("Persons");
            Db.Physicians.Add(new Database.PhysicianRow { Id = physicianId, CompanyId = company.Id, FirstName = "Ann", LastName = "Smith" });
            UserRow user = NewUser(company.Id, officeId, UserStatus.Active, EncoreRoleType.Clinician);
            // Zed is linked before Abel but Abel is expected first, so GetPatientsByUser orders by
            // its "Last, First" label; the patient named Other is never linked to the user and
            // must not appear.
            Db.UserPatients.Add(new Database.UserPatientRow { UserId = user.Id, PatientId = NewPatientRow(company.Id, officeId, "Zed").PatientID });
            Db.UserPatients.Add(new Database.UserPatientRow { UserId = user.Id, PatientId = NewPatientRow(company.Id, officeId, "Abel").PatientID });
            NewPatientRow(company.Id, officeId, "Other");
            ListFacade facade = ListFacade.Factory();

            Assert.Equal(new[] { "Abel, Pat", "Zed, Pat" }, facade.GetPatientsByUser(user.Id).Select(i => i.DataValue));
            Assert.Equal(new[] { "Phone call" }, facade.GetContactTypeList().Select(i => i.DataValue));
            Assert.Equal(new[] { "Setup" }, facade.GetContactReasonList().Select(i => i.DataValue));
            Assert.Equal(new[] { "Acme" }, facade.GetInsuranceProviders().Select(i => i.DataValue));
            Assert.Equal(new[] { "Able, Al" }, facade.GetClinicians().Select(i => i.DataValue));
            // Gender and marital status lists are not seeded here, so only membership of a known
            // value is checked.
            Assert.Contains(facade.GetGenderList(), i => i.DataValue == "Female");
            Assert.Contains(facade.GetMaritalStatusList(), i => i.DataValue == "Married");
            Assert.Contains(facade.GetSleepLabs(), i => i.DataID == labId);
            Assert.Contains(facade.GetCompleteSleepLabs(), o => o.Id == labId && o.ParentCompany.Id == company.Id);
            // The company overload must yield exactly this company's physician, while the
            // parameterless overload and GetCompletePhysicians can include other rows and are only
            // checked for containing it.
            Assert.Equal(new[] { "Smith, Ann" }, facade.GetPhysicians(company.Id).Select(i => i.DataValue));
            Assert.Contains(facade.GetPhysicians(), i => i.DataID == physicianId);
            Assert.Contains(facade.GetCompletePhysicians(), p => p.AssociatedPerson.Id == physicianId);
            Assert.Equal(new[] { "Group A" }, facade.GetPatientGroupingsByCompany().Select(g => g.Name));
            Assert.Equal(new[] { "Follow-up" }, facade.GetReminderGroupsByCompany().Select(g => g.Name));
        }

        [Fact]
        public void J13_LabelsPreferCompanyThenPracticeThenNameAndAreSorted()
        {
            Company owner = NewCompany(name: "");
            Company zeta = NewCompany(name: "Zeta Clinic");
            UserRow user = NewUser(owner.Id, NewOffice(owner.Id, OfficeTypes.DME), UserStatus.Active, EncoreRoleType.OfficeAdmin);
            int zetaPractice = NewOffice(zeta.Id, OfficeTypes.SleepLab, true, "Zeta Lab");
            int alphaPractice = NewOffice(owner.Id, OfficeTypes.SleepLab, false, "Alpha Practice");
            int naPractice = NewOffice(owner.Id, OfficeTypes.SleepLab, false, "NA");
            // Each physician is tied through GroupPracticeId to a different practice, one per
            // labelling case.
            foreach (Tuple<string, int> physician in new[] { Tuple.Create("Young", zetaPractice), Tuple.Create("Brown", alphaPractice), Tuple.Create("Adams", naPractice) })
            {
                Db.Physicians.Add(new Database.PhysicianRow { Id = Db.NextIdentity("Persons"), CompanyId = owner.Id, FirstName = "Al", LastName = physician.Item1, GroupPracticeId = physician.Item2 });
            }
            ListFacade facade = ListFacade.Factory();

            // Young's practice belongs to Zeta Clinic, so the company name is the prefix; Brown's
            // practice belongs to the owner company, so the practice name Alpha Practice is the
            // prefix; Adams' practice is named NA and gets no prefix. The result is in label
            // order, not insertion order.
            Assert.Equal(new[] { "Adams, Al", "Alpha Practice - Brown, Al", "Zeta Clinic - Young, Al" },
                facade.GetAllPhysicianNamesWithCompanyForCompanyList(user.UserName).Select(i => i.DataValue));
            // The lab list can hold labs from other tests, so only these two labels are checked by
            // value, while the whole list must already be in current-culture order.
            List<string> labs = facade.GetSleepLabsWithCompany().Select(i => i.DataValue).ToList();
            Assert.Contains("Zeta Clinic - Zeta Lab", labs);
            Assert.Contains("Alpha Practice", labs);
            Assert.Equal(labs.OrderBy(l => l, StringComparer.CurrentCulture), labs);
        }

        [Fact]
        public void J28_OfficeListsByCompanyTypeAndState()
        {
            Company company = NewCompany();
            // dme1 is registered and its name starts with B, dme2 is unregistered and starts with
            // A; the prefixes fix their order under OfficeName sorting.
            int dme1 = NewOffice(company.Id, OfficeTypes.DME, true, "B " + Unique(""));
            int dme2 = NewOffice(company.Id, OfficeTypes.DME, false, "A " + Unique(""));
            int lab = NewOffice(company.Id, OfficeTypes.SleepLab);
            // dme1 gets an active clinician, an active office-staff user, a deleted clinician and
            // an active patient-role user for the user counts below.
            NewUser(company.Id, dme1, UserStatus.Active, EncoreRoleType.Clinician);
            NewUser(company.Id, dme1, UserStatus.Active, EncoreRoleType.OFFICE_STAFF);
            NewUser(company.Id, dme1, UserStatus.Deleted, EncoreRoleType.Clinician);
            NewUser(company.Id, dme1, UserStatus.Active, EncoreRoleType.PATIENT);
            OfficeFacade facade = OfficeFacade.Factory();
            OfficeManagement management = new OfficeManagement();

            // The facade takes its own nested OfficeStateFilter, and all returns the three offices
            // whatever their registration.
            Assert.Equal(3, facade.GetOffices(company.Id, OfficeFacade.OfficeStateFilter.all).Count);
            Assert.Equal(new[] { dme2 }, facade.GetOffices(company.Id, OfficeFacade.OfficeStateFilter.unregistered).Select(o => o.Id));
            // REGISTERED gives the registered DME office and the lab in creation order, while
            // COMPUTERIZED gives only the unregistered dme2.
            Assert.Equal(new[] { dme1, lab }, management.GetOfficeBriefs(company.Id, OfficeStateFilter.REGISTERED).Select(b => b.OfficeId));
            Assert.Equal(new[] { dme2 }, management.GetOfficeBriefs(company.Id, OfficeStateFilter.COMPUTERIZED).Select(b => b.OfficeId));
            Assert.Equal(new[] { lab }, facade.GetOffices(company.Id, OfficeFacade.OfficeStateFilter.all, OfficeTypes.SleepLab).Select(o => o.Id));
            // These overloads take no company, so they can return offices from other tests, and
            // only membership is checked.
            Assert.Contains(facade.GetOffices(OfficeTypes.SleepLab), o => o.Id == lab);
            Assert.Contains(facade.GetOffices(OfficeTypes.SleepLab, OfficeFacade.OfficeStateFilter.registered), o => o.Id == lab);
            Assert.Contains(facade.GetOffices(OfficeFacade.OfficeStateFilter.unregistered), o => o.Id == dme2);
            // The lab is excluded by type, and dme2 differs from dme1 only in being unregistered,
            // so the final true argument is what leaves it out.
            Assert.Equal(new[] { dme1 }, facade.GetOfficesBaseInformation(company.Id, null, OfficeTypes.DME, true).Select(o => o.OfficeId));
            int pageCount;
            // Both page arguments are 1, so each page holds one row; the two DME offices give a
            // page count of 2, and under OfficeName DESC the B-named dme1 comes first. The lab is
            // excluded by type.
            List<OfficeSearchResult> page = facade.GetOfficeSearchResults(company.Name, OfficeTypes.DME, null, 1, 1, "OfficeName", "DESC", out pageCount);
            Assert.Equal(2, pageCount);
            Assert.Equal(dme1, page.Single().OfficeId);
            int total;
            GridView view = new GridView();
            view.Columns.Add(new GridViewColumn { ColumnName = "OfficeName" });
            // The search never returns dme1 itself: with true no other registered DME office
            // exists, so the result is empty, and with false the unregistered dme2 is found.
            Assert.Empty(management.GetOfficeSearchResultsOfSameType(dme1, company.Id, true, OfficeTypes.DME, 1, 10, view, out total));
            Assert.Equal(new[] { dme2 }, management.GetOfficeSearchResultsOfSameType(dme1, company.Id, false, OfficeTypes.DME, 1, 10, view, out total).Select(r => r.OfficeId));
            // Two of dme1's four users are counted, so the deleted user is not the only one left
            // out; QuantityOfficeUsers is a string.
            Assert.Equal("2", management.GetOfficeBriefs(company.Id, OfficeStateFilter.UNFILTERED).Single(b => b.OfficeId == dme1).QuantityOfficeUsers);
            // dme2 has no users, so its count is the string "0".
            Assert.Contains(management.GetOfficeBriefs(OfficeStateFilter.COMPUTERIZED), b => b.OfficeId == dme2 && b.QuantityOfficeUsers == "0");
#pragma warning disable 618
            // The facade's GetOfficeBriefs, a member marked Obsolete, reports 1 user for dme1, one
            // fewer than the OfficeManagement brief above.
            Assert.Equal("1", facade.GetOfficeBriefs(company.Id, OfficeFacade.OfficeStateFilter.registered).Single(b => b.OfficeId == dme1).QuantityOfficeUsers);
#pragma warning restore 618
        }

        [Fact]
        public void J29_OfficeMaintenanceAddsUpdatesRemovesAndStoresLogos()
        {
            Company company = NewCompany();
            // Signs in for the company with office id 0, before any office of this test exists.
            SignIn(company, 0);
            OfficeManagement management = new OfficeManagement();
            int officeId;
            string name = Unique("Office");

            // AddOffice reports through ValidationResults and returns the new id through the out
            // parameter.
            Assert.True(management.AddOffice(Detail(company, name), out officeId).IsValid);
            Assert.Equal(name, management.GetOfficeInfo(officeId).Name);
            // A fresh detail carrying the same OfficeId renames the office, and the lookup by the
            // new name must return the same id.
            OfficeDetail renamed = Detail(company, name + " North");
            renamed.OfficeId = officeId;
            Assert.True(management.UpdateOffice(renamed).IsValid);
            Assert.Equal(officeId, management.GetOfficeIdByName(company.Id, name + " North"));

            int dmeId;
            // A 700x500 logo comes back at 140x100, the same 7:5 ratio; the unique ExternalID
            // keeps the external-id check from failing.
            Assert.True(management.AddDMEOffice(Detail(company, Unique("DME"), Unique("X")), new EntitySettings(), Png(700, 500), out dmeId).IsValid);
            Assert.Equal(OfficeTypes.DME, management.GetOfficeTypeByID(dmeId));
            Assert.Equal(new Size(140, 100), Image(management.GetOfficeLogo(dmeId)).Size);
#pragma warning disable 618
            // A 30x30 logo set through the facade is also read back at 140x100, so the stored size
            // does not follow the source size.
            OfficeFacade.Factory().SetOfficeLogo(officeId, Png(30, 30));
            Assert.Equal(new Size(140, 100), Image(OfficeFacade.Factory().GetOfficeLogo(officeId)).Size);
#pragma warning restore 618

            // After removal both the office info and its logo read back as null.
            management.RemoveOffice(dmeId);
            Assert.Null(management.GetOfficeInfo(dmeId));
            Assert.Null(management.GetOfficeLogo(dmeId));
        }

        [Fact]
        public void AddAndUpdateRefuseANameUsedInTheCompany()
        {
            Company company = NewCompany();
            OfficeManagement management = new OfficeManagement();
            string name = Unique("Office");
            int firstId, secondId, otherCompanyId;
            // The first office owns name, and the second gets another unique name so it can be
            // used for the update clash below.
            management.AddOffice(Detail(company, name), out firstId);
            management.AddOffice(Detail(company, Unique("Office")), out secondId);

            // Upper-casing the name still collides, so the name check ignores case; the failed add
            // leaves the out id at 0 and returns a single error.
            ValidationResults duplicate = management.AddOffice(Detail(company, name.ToUpperInvariant()), out otherCompanyId);
            Assert.Equal("errOfficeNameExists", duplicate.Single().Key);
            Assert.Equal(0, otherCompanyId);
            // The same name in a new company is accepted, so names are unique only within a
            // company.
            Assert.True(management.AddOffice(Detail(NewCompany(), name), out otherCompanyId).IsValid);
            // A whitespace-only name fails the required rule, not the uniqueness rule.
            Assert.Equal("OfficeDetailVR_OfficeNameRequired", management.AddOffice(Detail(company, " "), out otherCompanyId).Single().Key);

            OfficeDetail clash = Detail(company, name);
            clash.OfficeId = secondId;
            // Giving the second office the first office's name is refused, while saving the first
            // office under its own name with a new city succeeds, so the check skips the office
            // being updated.
            Assert.Equal("errOfficeNameExists", management.UpdateOffice(clash).Single().Key);
            OfficeDetail same = Detail(company, name);
            same.OfficeId = firstId;
            same.Address.City = "Springfield";
            Assert.True(management.UpdateOffice(same).IsValid);
            Assert.Equal("Springfield", management.GetOfficeInfo(firstId).Address.City);
        }

        [Fact]
        public void AddDMEOfficeChecksNameThenExternalIdThenDetailsAndRollsBackOnBadSettings()
        {
            Company company = NewCompany();
            SignIn(company, 0);
            string name = Unique("DME");
            string externalId = Unique("EXT");
            // One existing DME office holds both the name and the external id used below.
            NewOffice(company.Id, OfficeTypes.DME, true, name, externalId);
            OfficeManagement management = new OfficeManagement();
            int officeId;

            // With both name and external id taken, only the name error is returned; with a fresh
            // name the external id error appears; each call returns exactly one key.
            Assert.Equal(new[] { "errOfficeNameExists" }, management.AddDMEOffice(Detail(company, name, externalId), new EntitySettings(), new byte[0], out officeId).Select(r => r.Key));
            Assert.Equal(new[] { "errOfficeExternalIDExists" }, management.AddDMEOffice(Detail(company, Unique("DME"), externalId), new EntitySettings(), new byte[0], out officeId).Select(r => r.Key));
            Assert.Equal(new[] { "OfficeDetailVR_OfficeNameRequired" }, management.AddDMEOffice(Detail(company, " "), new EntitySettings(), new byte[0], out officeId).Select(r => r.Key));

            EntitySettings bad = new EntitySettings();
            // A setting with a null first argument makes AddDMEOffice throw EncoreNetException,
            // and the later lookup returning 0 shows that no office under that name is kept.
            bad.Add(new EntitySetting(null, EntityHierarchyLevel.Office, 0, "x"));
            string rolledBack = Unique("DME");
            Assert.Throws<Encore.Exception.EncoreNetException>(() => management.AddDMEOffice(Detail(company, rolledBack), bad, new byte[0], out officeId));
            Assert.Equal(0, management.GetOfficeIdByName(company.Id, rolledBack));
        }

        [Fact]
        public void J30_OfficeUsersByRoleAndStatus()
        {
            Company company = NewCompany();
            int officeId = NewOffice(company.Id, OfficeTypes.DME);
            // The office gets an active and a deleted DME clinician plus a Modem-role user, and a
            // second company gets an active DME clinician of its own.
            UserRow clinician = NewUser(company.Id, officeId, UserStatus.Active, EncoreRoleType.DMEClinician);
            UserRow deleted = NewUser(company.Id, officeId, UserStatus.Deleted, EncoreRoleType.DMEClinician);
            NewUser(company.Id, officeId, UserStatus.Active, EncoreRoleType.Modem);
            Company other = NewCompany();
            UserRow otherClinician = NewUser(other.Id, NewOffice(other.Id, OfficeTypes.DME), UserStatus.Active, EncoreRoleType.DMEClinician);
            SignIn(company, officeId);
            OfficeManagement management = new OfficeManagement();

            // The facade returns only the active clinician, while the OfficeManagement role
            // overload returns both clinicians, including the deleted one; the Modem user matches
            // neither.
            Assert.Equal(new[] { clinician.UserName }, OfficeFacade.Factory().GetUsersByOffice(officeId, EncoreRoleType.DMEClinician).Select(u => u.Username));
            Assert.Equal(2, management.GetUsersByOffice(officeId, EncoreRoleType.DMEClinician).Count);
            // The status overload returns the deleted user alone.
            Assert.Equal(new[] { deleted.UserName }, management.GetUsersByOffice(officeId, UserStatus.DELETED).Select(u => u.Username));
            ListFacade lists = ListFacade.Factory();
            // The format string lays out the label; the expected text has no title part and no
            // leading space, so an absent title leaves nothing before the last name.
            Assert.Equal(new[] { clinician.LastName + ", " + clinician.FirstName }, lists.GetDMEClinicians(officeId, "%Title% %LastName%, %FirstName%").Select(i => i.DataValue));
            // The overload without an office must include the active clinician and exclude both
            // the deleted clinician and the other company's clinician.
            List<GenericListItem> byRole = lists.GetDMEClinicians("%FirstName% %LastName%").ToList();
            Assert.Contains(byRole, i => i.DataID == clinician.Id && i.DataValue == clinician.FirstName + " " + clinician.LastName);
            Assert.DoesNotContain(byRole, i => i.DataID == deleted.Id || i.DataID == otherClinician.Id);
        }

        [Fact]
        public void UserBriefsFollowEachClassRolePrecedence()
        {
            Company company = NewCompany();
            int officeId = NewOffice(company.Id, OfficeTypes.DME);
            // Roles fall into an admin class and a clinical class, each reported as one role
            // chosen by precedence, plus modem and reporting flags.
            UserRow both = NewUser(company.Id, officeId, UserStatus.Active, EncoreRoleType.CompanyAdmin, EncoreRoleType.OfficeAdmin, EncoreRoleType.Clinician, EncoreRoleType.ClinicAdmin, EncoreRoleType.Modem);
            UserRow patient = NewUser(company.Id, officeId, UserStatus.Active, EncoreRoleType.Patient, EncoreRoleType.Reporting);
            UserRow old = NewUser(company.Id, officeId, UserStatus.Active, EncoreRoleType.OFFICE_ADMIN, EncoreRoleType.SYS_ADMIN, EncoreRoleType.PHYSICIAN, EncoreRoleType.PULMONOLOGIST, EncoreRoleType.MODEM);
            UserRow staff = NewUser(company.Id, officeId, UserStatus.Deleted, EncoreRoleType.OFFICE_STAFF, EncoreRoleType.PHYSICIAN, EncoreRoleType.OFFICE_REPORTS);
            UserRow tech = NewUser(company.Id, officeId, UserStatus.Active, EncoreRoleType.TECH);
            UserRow patientTech = NewUser(company.Id, officeId, UserStatus.Active, EncoreRoleType.PATIENT, EncoreRoleType.TECH);

#pragma warning disable 618
            IList<UserBrief> briefs = OfficeFacade.Factory().GetEncoreUsersByOffice(officeId, UserStatus.Active);
#pragma warning restore 618
            UserBrief b = briefs.Single(u => u.UserName == both.UserName);
            // For this user OfficeAdmin wins over CompanyAdmin and ClinicAdmin wins over
            // Clinician; Modem sets HasModemRole, and the absence of a reporting role leaves
            // HasReportingRole false.
            Assert.Equal(new object[] { EncoreRoleType.OfficeAdmin, EncoreRoleType.ClinicAdmin, true, false }, new object[] { b.AdminRole, b.ClinicalRole, b.HasModemRole, b.HasReportingRole });
            b = briefs.Single(u => u.UserName == patient.UserName);
            // Patient plus Reporting gives no admin role (None), Patient as the clinical role, and
            // the reporting flag set.
            Assert.Equal(new object[] { EncoreRoleType.None, EncoreRoleType.Patient, true }, new object[] { b.AdminRole, b.ClinicalRole, b.HasReportingRole });

            // The OfficeManagement call uses the upper-case role set with UNDEFINED in place of
            // None, and UserStatus.ANY keeps the deleted staff user; the user holding both PATIENT
            // and TECH is left out entirely.
            IList<UserBrief> oldBriefs = new OfficeManagement().GetUserBriefsByOffice(officeId, UserStatus.ANY);
            Assert.DoesNotContain(oldBriefs, u => u.UserName == patientTech.UserName);
            b = oldBriefs.Single(u => u.UserName == old.UserName);
            // SYS_ADMIN outranks OFFICE_ADMIN and PULMONOLOGIST outranks PHYSICIAN; MODEM sets the
            // modem flag.
            Assert.Equal(new object[] { EncoreRoleType.SYS_ADMIN, EncoreRoleType.PULMONOLOGIST, true, false }, new object[] { b.AdminRole, b.ClinicalRole, b.HasModemRole, b.IsDeleted });
            b = oldBriefs.Single(u => u.UserName == staff.UserName);
            // OFFICE_STAFF yields no admin role (UNDEFINED), OFFICE_REPORTS sets the reporting
            // flag, and the Deleted status sets IsDeleted.
            Assert.Equal(new object[] { EncoreRoleType.UNDEFINED, EncoreRoleType.PHYSICIAN, true, true }, new object[] { b.AdminRole, b.ClinicalRole, b.HasReportingRole, b.IsDeleted });
            // TECH on its own yields no clinical role.
            Assert.Equal(EncoreRoleType.UNDEFINED, oldBriefs.Single(u => u.UserName == tech.UserName).ClinicalRole);
        }

        [Fact]
        public void J31_CompanyAndOfficeLookups()
        {
            Company company = NewCompany();
            string externalId = Unique("EXT");
            // The office is created with a null name but with an external id for the guid and
            // uniqueness lookups.
            int officeId = NewOffice(company.Id, OfficeTypes.DME, true, null, externalId);
            UserRow user = NewUser(company.Id, officeId, UserStatus.Active, EncoreRoleType.OfficeAdmin);
            OfficeFacade facade = OfficeFacade.Factory();
            OfficeManagement management = new OfficeManagement();

            Assert.Equal(company.Name, facade.GetCompanyNameById(company.Id));
            Assert.Equal(company.Id, facade.GetCompanyIdByOfficeId(officeId));
            // Both info calls resolve through the user name to that user's office and company.
            Assert.Equal(officeId, facade.GetOfficeInfo(user.UserName).Id);
            Assert.Equal(company.Name, facade.GetCompanyInfo(user.UserName).Name);
            // The guid must be non-empty and must round-trip through the id lookup and the
            // external-id lookup.
            Guid guid = management.GetOfficeGuidByID(officeId);
            Assert.NotEqual(Guid.Empty, guid);
            Assert.Equal(officeId, management.GetOfficeIDByGuid(guid));
            Assert.Equal(guid, management.GetOfficeGuidByExternalID(externalId, OfficeTypes.DME, company.Id));
            // External id uniqueness is scoped by office type: the id is taken for DME but free
            // for SleepLab within the same company.
            Assert.False(management.IsOfficeExternalIDUnique(externalId, OfficeTypes.DME, company.Id));
            Assert.True(management.IsOfficeExternalIDUnique(externalId, OfficeTypes.SleepLab, company.Id));
            Assert.Equal(OfficeTypes.DME, management.GetOfficeTypeByID(officeId));
            Assert.Contains(facade.GetTimeZones(), z => z.TimeZoneOffset == -5);
            // The user and a patient of the same office are both expected to report -6, while the
            // zone list must include -5.
            Assert.Equal(-6, facade.GetTzOffsetByUser(user.UserName).TimeZoneOffset);
            Assert.Equal(-6, facade.GetTzOffsetByPatient(NewPatientRow(company.Id, officeId, "Tz").PatientID).TimeZoneOffset);
        }

        [Theory]
        [InlineData(Country.US, OfficeTypes.DME, true)]
        [InlineData(Country.CA, OfficeTypes.FullServiceSleepLab, true)]
        [InlineData(Country.US, OfficeTypes.SleepLab, false)]
        [InlineData(Country.None, OfficeTypes.DME, false)]
        public void J32_InsertCoFromWizardEnablesSleepMapperForUsOrCaDmeOrFullServiceLab(Country country, OfficeTypes type, bool enabled)
        {
            // The parent company takes the row's country, which decides the SleepMapper outcome.
            Company parent = NewCompany(country);
            string name = Unique("Wizard");
            Office office = new Office { Name = name, Type = type, ParentCompany = parent };
            Person person = new Person { FirstName = "Pat", LastName = "Admin" };

            // InsertCoFromWizard creates the office under the parent and assigns person.Id, which
            // the next lookup uses to find the same office.
            OfficeFacade.Factory().InsertCoFromWizard(person, office, 1033, parent);

            int officeId = new OfficeManagement().GetOfficeIdByName(parent.Id, name);
            Assert.NotEqual(0, officeId);
            Assert.Equal(officeId, new OfficeManagement().GetOfficeIdByPersonId(person.Id));
            // Across the four rows only US or CA combined with DME or FullServiceSleepLab expect
            // an enabled SleepMapper row; the US SleepLab row and the no-country DME row expect
            // none.
            Assert.Equal(enabled, Db.CompanyFeatures.Any(f => f.CompanyId == parent.Id && f.FeatureName == "SleepMapper" && f.Enabled));
        }

        [Fact]
        public void J33_PcmLogosAreWhiteBackedThumbnailsAndNullStaysNull()
        {
            Company company = NewCompany();
            int officeId = NewOffice(company.Id, OfficeTypes.DME);
            PCMManagement pcm = new PCMManagement();

            Assert.Equal(company.Name, pcm.GetCompany(company.Id).Name);
            // A tall 100x400 image comes back at 320x120 with a white corner pixel and a red
            // centre pixel, so the image sits inside a white canvas rather than covering all of
            // it.
            pcm.UpdateCompanyPCMLogo(company.Id, Png(100, 400));
            using (Bitmap logo = Image(pcm.GetCompanyPCMLogo(company.Id)))
            {
                Assert.Equal(new Size(320, 120), logo.Size);
                Assert.Equal(Color.White.ToArgb(), logo.GetPixel(2, 2).ToArgb());
                Assert.Equal(Color.Red.ToArgb(), logo.GetPixel(160, 60).ToArgb());
            }
            // Removing the company logo makes the getter return null.
            pcm.RemoveCompanyPCMLogo(company.Id);
            Assert.Null(pcm.GetCompanyPCMLogo(company.Id));

            // A 640x240 image has exactly the 320x120 ratio and comes back at that size.
            pcm.SetOfficePCMLogo(officeId, Png(640, 240));
            Assert.Equal(new Size(320, 120), Image(pcm.GetOfficePCMLogo(officeId)).Size);
            // Setting null keeps an OfficePCM row whose image is null, while RemoveOfficePCMLogo
            // deletes the row altogether.
            pcm.SetOfficePCMLogo(officeId, null);
            Assert.Null(pcm.GetOfficePCMLogo(officeId));
            Assert.Contains(Db.Logos, l => l.Kind == "OfficePCM" && l.OwnerId == officeId && l.Image == null);
            pcm.RemoveOfficePCMLogo(officeId);
            Assert.DoesNotContain(Db.Logos, l => l.Kind == "OfficePCM" && l.OwnerId == officeId);
        }

        /// <summary>
        /// Seeds a six-column grid under a unique name plus two user-defined field labels for the
        /// company, and returns the name. The udf1 row relabels the UDF1 column Referral despite
        /// the different case, OfficeUDF1 becomes Branch, and UserDefinedField2 has no row, so no
        /// expected column list includes it.
        /// </summary>
        private static string NewGrid(Company company, Guid udfGuid, Guid officeUdfGuid)
        {
            string grid = Unique("Grid");
            GridSettings settings = new GridSettings { Name = grid };
            settings.ColumnSettings.Add(new GridColumnSettings { Name = "Last Name", Field = "LastName" });
            settings.ColumnSettings.Add(new GridColumnSettings { Name = "UserDefinedField1", Field = "UDF1" });
            settings.ColumnSettings.Add(new GridColumnSettings { Name = "UserDefinedField2", Field = "UDF2" });
            settings.ColumnSettings.Add(new GridColumnSettings { Name = "OfficeUserDefinedField1", Field = "OfficeUDF1" });
            settings.ColumnSettings.Add(new GridColumnSettings { Name = "SleepMapperLinked", Field = "SleepMapper" });
            settings.ColumnSettings.Add(new GridColumnSettings { Name = "CMSCompliance", Field = "CMS" });
            Db.GridSettings.Add(settings);
            Db.UserDefinedFields.Add(new Database.UserDefinedFieldRow { CompanyId = company.Id, Field = "udf1", Label = "Referral", UniqueID = udfGuid });
            Db.UserDefinedFields.Add(new Database.UserDefinedFieldRow { CompanyId = company.Id, Field = "OfficeUDF1", Label = "Branch", UniqueID = officeUdfGuid });
            return grid;
        }

        [Theory]
        [InlineData(Country.US, OfficeTypes.LocalCare, "Last Name|Referral|Branch|SleepMapperLinked|CMSCompliance")]
        [InlineData(Country.Canada, OfficeTypes.DME, "Last Name|Referral|SleepMapperLinked")]
        [InlineData(Country.None, OfficeTypes.DME, "Last Name|Referral")]
        public void J34_GridSettingsRenameAndHideColumns(Country country, OfficeTypes officeType, string expected)
        {
            // SignIn carries the company's country and the row's office type into GetGridSettings.
            Company company = NewCompany(country);
            string grid = NewGrid(company, Guid.NewGuid(), Guid.NewGuid());
            SignIn(company, 0, officeType);

            GridSettings settings = new GridManager().GetGridSettings(grid);

            // US with LocalCare keeps every labelled column; Canada with DME drops Branch and
            // CMSCompliance; no country with DME also drops SleepMapperLinked.
            Assert.Equal(expected, string.Join("|", settings.ColumnSettings.Select(c => c.Name)));
        }

        [Fact]
        public void J34_GridViewsDropColumnsNoLongerOfferedAndRenameUserDefinedOnes()
        {
            Company company = NewCompany(Country.None);
            Guid udf = Guid.NewGuid();
            string grid = NewGrid(company, udf, Guid.NewGuid());
            SignIn(company, 0, OfficeTypes.DME);
            // The view names the grid and is its default, which the lookup by grid name below
            // relies on.
            GridView view = new GridView { GridViewId = Db.NextIdentity("GridViews"), Name = "Mine", IsDefault = true, Settings = new GridSettings { Name = grid } };
            view.Columns.Add(new GridViewColumn { ColumnName = "LAST NAME" });
            // This column is matched by UniqueID, so its stale label is replaced by the field's
            // current label.
            view.Columns.Add(new GridViewColumn { ColumnName = "Old label", UniqueID = udf });
            view.Columns.Add(new GridViewColumn { ColumnName = "SleepMapperLinked" });
            Db.GridViews.Add(view);
            GridManager manager = new GridManager();

            // LAST NAME is kept with its stored casing, the UniqueID column becomes Referral, and
            // SleepMapperLinked is dropped because a company without a country is not offered it.
            Assert.Equal(new[] { "LAST NAME", "Referral" }, manager.GetGridView(view.GridViewId).Columns.Select(c => c.ColumnName));
            // The lookup by grid name is expected to return all three stored columns, and an
            // unknown grid name gives null.
            Assert.Equal(3, manager.GetGridView(grid).Columns.Count);
            Assert.Null(manager.GetGridView(grid + "none"));
        }
    }
}
