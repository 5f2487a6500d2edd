/*
 * Drives RIAdminFacade and ExternalEntityFacade through account creation, admin logins and
 * password resets, referral accounts, agreements, system messages, and partner search and
 * authorization, checking each result against the Db tables. Sold-to and ship-to ids come from a
 * static counter shared by all tests in the class, so each call gets a new id. Calls that depend
 * on the signed-in company run after TestPrincipal.Set, and WizardCompany and
 * AuthorizeThreePartners build partner companies through the office wizard insert so the external
 * searches have rows to find.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using Encore.BL.Security;
using Encore.CoreExceptions;
using Encore.DAL.SQLServer;
using Encore.DataContainers;
using Encore.DataContainers.BusinessUnits;
using Encore.DataContainers.CoreServices;
using Encore.DataContainers.People;
using Encore.DataContainers.SR;
using Encore.Features;
using Xunit;
using static Encore.BL.Tests.TestPrincipal;
using Error = Encore.BL.RIAdminFacade.EncoreSAPIFError;

namespace Encore.BL.Tests
{
    /// <summary>
    /// Back-office and partner jobs (J44, J45, J53-J56) through RIAdminFacade and ExternalEntityFacade.
    /// </summary>
    public class RIAdminTests
    {
        /// <summary>
        /// Seed is 100000000000 plus (Ticks mod 1000000000) times 100, because % and * bind left to
        /// right at the same level; a remainder of 123456789 gives 112345678900. The seed always
        /// has 12 digits.
        /// </summary>
        private static long nextId = 100000000000L + DateTime.UtcNow.Ticks % 1000000000L * 100;

        /// <summary>A sold-to or ship-to id no company has.</summary>
        private static string NewId()
        {
            // Post-increment returns the current value and then advances it, so no two calls in
            // one run return the same string.
            return (nextId++).ToString();
        }

        /// <summary>
        /// Fixes the CSR id to "csr1", so callers vary only the ids, name, country and feature set.
        /// </summary>
        private static Error Create(string soldTo, string shipTo, string name, string country, int featureSet, out string username, out string password)
        {
            return RIAdminFacade.Factory().CreateCompanyAccount(soldTo, shipTo, name, "csr1", country, featureSet, out username, out password);
        }

        private static Company CompanyOf(string soldTo, string shipTo)
        {
            return Db.Companies.Single(c => c.SoldToCompanyId == soldTo && c.ShipToCompanyId == shipTo);
        }

        /// <summary>
        /// Comma-joined, name-sorted list of the company's enabled features; a company with none
        /// gives the empty string, which the feature tests expect for GB and ZZ.
        /// </summary>
        private static string EnabledFeatures(int companyId)
        {
            return string.Join(",", Db.CompanyFeatures.Where(f => f.CompanyId == companyId && f.Enabled).Select(f => f.FeatureName).OrderBy(n => n));
        }

        /// <summary>A company of the type that completed the account wizard, with one registered office.</summary>
        private static Office WizardCompany(string name, CompanyTypes type, OfficeTypes officeType, string city)
        {
            // The office is marked registered and points back at the company; later code reads
            // office.Id and office.ParentCompany.Id after the wizard insert.
            Company company = new Company { Name = name, Type = type, ShippedToCountry = Country.US };
            Office office = new Office { Name = name + " office", Type = officeType, IsRegistered = true, ParentCompany = company };
            office.Address.City = city;
            OfficeFacade.Factory().InsertCoFromWizard(new Person { FirstName = "Pat", LastName = "Contact" }, office, 1033, company);
            return office;
        }

        /// <summary>
        /// Creates a company, checks the generated admin login and role, deactivates and
        /// reactivates it, and adds a second admin whose name gets "1" appended and whose password
        /// differs.
        /// </summary>
        [Fact]
        public void CompanyAccountIsCreatedWithAdminLoginAndCanBeDeactivated()
        {
            RIAdminFacade facade = RIAdminFacade.Factory();
            string soldTo = NewId(), shipTo = NewId(), name = Unique("Acme Sleep ");
            string username, password, status;

            Assert.Equal(Error.Success, facade.CreateCompanyAccount(soldTo, shipTo, name, "csr1", "US", 1, out username, out password));
            // The admin name is the company name with spaces removed, lower-cased, plus "admin":
            // "Acme Sleep 7" would give "acmesleep7admin".
            Assert.Equal(name.Replace(" ", "").ToLowerInvariant() + "admin", username);
            UserRow admin = Db.Users.Single(u => u.UserName == username);
            Assert.Equal(password, admin.Password);
            Assert.Contains(EncoreRoleType.CompanyAdmin, admin.Roles);
            int companyId = CompanyOf(soldTo, shipTo).Id;
            Assert.Equal(companyId, admin.CompanyId);
            Assert.Equal(3, facade.CompanyExists(soldTo, shipTo));
            // Upper-casing the name shows the name check ignores case.
            Assert.True(facade.CheckForNamedCompany(name.ToUpperInvariant()));
            Assert.True(facade.CompanyActive(companyId));

            Assert.Equal(Error.Success, facade.ActivateCompanyAccount(soldTo, shipTo, "csr2", false, out status));
            Assert.Equal("OK", status);
            Assert.False(facade.CompanyActive(companyId));
            Assert.Equal(Error.Success, facade.ActivateCompanyAccount(soldTo, shipTo, "csr2", true, out status));
            Assert.True(facade.CompanyActive(companyId));

            string secondAdmin, secondPassword;
            Assert.Equal(Error.Success, facade.CreateCompanyAdminAccount(soldTo, shipTo, name, "csr1", out secondAdmin, out secondPassword, out status));
            Assert.Equal(username + "1", secondAdmin);
            Assert.NotEqual(password, secondPassword);
            Assert.Equal(companyId, Db.Users.Single(u => u.UserName == secondAdmin).CompanyId);
        }

        /// <summary>
        /// Each row breaks exactly one argument, and "*" is replaced by a fresh NewId so the other
        /// ids are valid. Cases include a sold-to with a letter or 21 digits, a 51-character name,
        /// a CSR id with a non-ASCII letter, and three- or one-letter country codes. Every failure
        /// must leave both out strings empty and insert no company.
        /// </summary>
        [Theory]
        [InlineData("", "*", "Name", "csr", "US", Error.ArgumentSoldTo)]
        [InlineData("12a", "*", "Name", "csr", "US", Error.ArgumentSoldTo)]
        [InlineData("123456789012345678901", "*", "Name", "csr", "US", Error.ArgumentSoldTo)]
        [InlineData("*", "x1", "Name", "csr", "US", Error.ArgumentShipTo)]
        [InlineData("*", "*", "", "csr", "US", Error.ArgumentCompanyName)]
        [InlineData("*", "*", "012345678901234567890123456789012345678901234567890", "csr", "US", Error.ArgumentCompanyName)]
        [InlineData("*", "*", "Name", "", "US", Error.ArgumentCsrID)]
        [InlineData("*", "*", "Name", "cs\u00e9", "US", Error.ArgumentCsrID)]
        [InlineData("*", "*", "Name", "csr", "", Error.EmptyCountryCode)]
        [InlineData("*", "*", "Name", "csr", null, Error.EmptyCountryCode)]
        [InlineData("*", "*", "Name", "csr", "USA", Error.UnknownCountryCode)]
        [InlineData("*", "*", "Name", "csr", "U", Error.UnknownCountryCode)]
        public void CreateCompanyAccountReportsEachBadArgument(string soldTo, string shipTo, string name, string csr, string country, Error expected)
        {
            soldTo = soldTo == "*" ? NewId() : soldTo;
            shipTo = shipTo == "*" ? NewId() : shipTo;
            string username, password;

            Assert.Equal(expected, RIAdminFacade.Factory().CreateCompanyAccount(soldTo, shipTo, name, csr, country, 1, out username, out password));
            Assert.Equal(string.Empty, username);
            Assert.Equal(string.Empty, password);
            Assert.DoesNotContain(Db.Companies, c => c.SoldToCompanyId == soldTo && c.ShipToCompanyId == shipTo);
        }

        /// <summary>
        /// Reusing only the sold-to or only the ship-to id still succeeds; only the identical pair
        /// is refused with CompanyAlreadyExists, and the pair still maps to a single company.
        /// </summary>
        [Fact]
        public void CreationIsRefusedOnlyWhenBothIdsExist()
        {
            string soldTo = NewId(), shipTo = NewId(), username, password;
            Assert.Equal(Error.Success, Create(soldTo, shipTo, Unique("Co"), "US", 1, out username, out password));

            Assert.Equal(Error.Success, Create(soldTo, NewId(), Unique("Co"), "US", 1, out username, out password));
            Assert.Equal(Error.Success, Create(NewId(), shipTo, Unique("Co"), "US", 1, out username, out password));
            Assert.Equal(Error.CompanyAlreadyExists, Create(soldTo, shipTo, Unique("Co"), "US", 1, out username, out password));
            Assert.Equal(string.Empty, username);
            Assert.Single(Db.Companies, c => c.SoldToCompanyId == soldTo && c.ShipToCompanyId == shipTo);
        }

        /// <summary>
        /// Feature set 1 gives three features for US in either case, only ModemConfiguration for
        /// CA, and none for GB or the unknown ZZ; feature set 2 gives ModemConfiguration even for
        /// GB. The company keeps the feature set id it was given.
        /// </summary>
        [Theory]
        [InlineData("US", 1, "CMSCompliance,ModemConfiguration,VIC90")]
        [InlineData("us", 1, "CMSCompliance,ModemConfiguration,VIC90")]
        [InlineData("ca", 1, "ModemConfiguration")]
        [InlineData("GB", 1, "")]
        [InlineData("ZZ", 1, "")]
        [InlineData("GB", 2, "ModemConfiguration")]
        public void FeatureSetOneIsNarrowedOutsideTheUS(string country, int featureSet, string expected)
        {
            string soldTo = NewId(), shipTo = NewId(), username, password;

            Assert.Equal(Error.Success, Create(soldTo, shipTo, Unique("Co"), country, featureSet, out username, out password));
            Company company = CompanyOf(soldTo, shipTo);
            Assert.Equal(featureSet, company.FeatureSetID);
            Assert.Equal(expected, EnabledFeatures(company.Id));
        }

        [Fact]
        public void FailingCreationRollsBackTheCompanyAndItsAdmin()
        {
            string soldTo = NewId(), shipTo = NewId(), name = Unique("Rollback "), username, password;

            // No feature set has the id 999, so applying it fails after the company was inserted.
            Assert.Equal(Error.UnknownError, Create(soldTo, shipTo, name, "US", 999, out username, out password));
            // Zero from CompanyExists, the false name check and the missing user show that the
            // company insert was undone together with its admin.
            Assert.Equal(0, RIAdminFacade.Factory().CompanyExists(soldTo, shipTo));
            Assert.False(RIAdminFacade.Factory().CheckForNamedCompany(name));
            Assert.False(UserFacade.Factory().UserExists(username));
        }

        /// <summary>
        /// The company is created with both ids, then asked for with one or both swapped for
        /// unknown ones. Each combination has its own error, no user is added, status is not "OK",
        /// and the deactivation attempt with the same ids leaves the company active.
        /// </summary>
        [Theory]
        [InlineData(false, false, Error.CompanyNotFound)]
        [InlineData(false, true, Error.SoldToNotFound)]
        [InlineData(true, false, Error.ShipToNotFound)]
        public void AdminAccountAndActivationReportWhichIdIsMissing(bool soldToKnown, bool shipToKnown, Error expected)
        {
            RIAdminFacade facade = RIAdminFacade.Factory();
            string soldTo = NewId(), shipTo = NewId(), username, password, status;
            Assert.Equal(Error.Success, Create(soldTo, shipTo, Unique("Co"), "US", 1, out username, out password));
            string askedSoldTo = soldToKnown ? soldTo : NewId();
            string askedShipTo = shipToKnown ? shipTo : NewId();
            int users = Db.Users.Count;

            Assert.Equal(expected, facade.CreateCompanyAdminAccount(askedSoldTo, askedShipTo, "Co", "csr1", out username, out password, out status));
            Assert.Equal(string.Empty, username);
            Assert.NotEqual("OK", status);
            Assert.Equal(users, Db.Users.Count);
            Assert.Equal(expected, facade.ActivateCompanyAccount(askedSoldTo, askedShipTo, "csr1", false, out status));
            Assert.True(facade.CompanyActive(CompanyOf(soldTo, shipTo).Id));
        }

        /// <summary>
        /// Locks the new admin; ResetPassword must then return a different password, store it and
        /// unlock the user. An unknown name gives UserNotFound, an empty password and the status
        /// "Unknown username".
        /// </summary>
        [Fact]
        public void ResetPasswordStoresANewPasswordAndUnlocksAKnownUser()
        {
            RIAdminFacade facade = RIAdminFacade.Factory();
            string username, password, newPassword, status;
            Assert.Equal(Error.Success, Create(NewId(), NewId(), Unique("Co"), "US", 1, out username, out password));
            FormsSecurityFacade.Factory().ToggleUserLock(username, 1);
            Assert.True(Db.Users.Single(u => u.UserName == username).Locked);

            Assert.Equal(Error.Success, facade.ResetPassword(username, out newPassword, out status));
            Assert.Equal("OK", status);
            Assert.NotEqual(password, newPassword);
            UserRow user = Db.Users.Single(u => u.UserName == username);
            Assert.Equal(newPassword, user.Password);
            Assert.False(user.Locked);

            Assert.Equal(Error.UserNotFound, facade.ResetPassword(Unique("nobody"), out newPassword, out status));
            Assert.Equal(string.Empty, newPassword);
            Assert.Equal("Unknown username", status);
        }

        /// <summary>
        /// The referral company reuses the ids of a company created first, and its first user
        /// reuses that company's admin name; both must be replaced, by new ids and by the name with
        /// "1" appended, while the free name is kept. All three logins belong to the new company,
        /// and feature set 2 leaves only ModemConfiguration enabled.
        /// </summary>
        [Fact]
        public void ReferralAccountGetsUniqueIdsAndUsernamesAndAgreementsAreStored()
        {
            RIAdminFacade facade = RIAdminFacade.Factory();
            string soldTo = NewId(), shipTo = NewId(), takenName, password;
            Assert.Equal(Error.Success, Create(soldTo, shipTo, Unique("Co"), "US", 1, out takenName, out password));
            Company company = new Company { Name = Unique("Referral "), SoldToCompanyId = soldTo, ShipToCompanyId = shipTo, FeatureSetID = 2, Type = CompanyTypes.Physician };
            string freeName = Unique("dr");
            EncoreUser doctor = new EncoreUser { FirstName = "Ann", LastName = "Doe" };
            doctor.Roles.Add(EncoreRoleType.PHYSICIAN);
            List<UserPersonProfile> users = new List<UserPersonProfile>
            {
                new UserPersonProfile { Username = takenName, Status = UserStatus.Active, WhoAmI = doctor },
                new UserPersonProfile { Username = freeName, Status = UserStatus.Active, WhoAmI = new EncoreUser { LastName = "Roe" } }
            };
            string adminUsername, adminPassword;

            facade.CreateReferralAccount(company, users, out adminUsername, out adminPassword, 1033);

            Assert.NotEqual(soldTo, company.SoldToCompanyId);
            Assert.NotEqual(shipTo, company.ShipToCompanyId);
            Assert.Equal(1, Db.Companies.Count(c => c.SoldToCompanyId == company.SoldToCompanyId));
            Assert.Equal(takenName + "1", users[0].Username);
            Assert.Equal(freeName, users[1].Username);
            Assert.All(new[] { adminUsername, users[0].Username, freeName }, n => Assert.Equal(company.Id, Db.Users.Single(u => u.UserName == n).CompanyId));
            Assert.Equal(adminPassword, Db.Users.Single(u => u.UserName == adminUsername).Password);
            Assert.True(UserFacade.Factory().GetProfile(users[0].Username).WhoAmI.IsA(EncoreRoleType.PHYSICIAN));
            Assert.Equal("ModemConfiguration", EnabledFeatures(company.Id));

            string phrase = Unique("phrase");
            // The result row is found by pass phrase and initial user name together.
            facade.InsertReferralAccountCreationResult(phrase, adminUsername, "Created");
            Assert.Equal("Created", Db.ReferralResults.Single(r => r.PassPhrase == phrase && r.InitialUsername == adminUsername).Result);
            DateTime accepted = new DateTime(2024, 5, 6);
            string signature = Unique("sig");
            // Signs in as the referral admin under the referral company's id, so the three
            // agreements below are stored under that company; the company-level InsertAgreement
            // takes no user name yet records this one.
            TestPrincipal.Set(adminUsername, 0, company.Id, 0, OfficeTypes.DME);
            facade.InsertResupplyAgreement(accepted, signature, default(LicenseType), new SRLicenseAgreedUser { UserName = adminUsername, LastName = "Boss" }, "resupply text");
            facade.InsertAgreement(adminUsername, accepted, signature, default(LicenseType), "licence text");
            facade.InsertAgreement(accepted, signature, default(LicenseType), "company licence text");
            List<Database.AgreementRow> agreements = Db.Agreements.Where(a => a.DigitalSignature == signature).ToList();
            Assert.Equal(3, agreements.Count);
            Assert.All(agreements, a => Assert.Equal(company.Id, a.CompanyId));
            Assert.Equal("Boss", agreements.Single(a => a.IsResupply).AuthorizedLastName);
            Assert.Equal(adminUsername, agreements.Single(a => a.AgreementText == "company licence text").UserName);

            // Two profiles with the same name in one call can't both get it: the facade throws
            // EncoreSystemException whose message names the taken user and whose inner exception
            // is an ArgumentException.
            string twice = Unique("twice");
            List<UserPersonProfile> clash = new List<UserPersonProfile> { new UserPersonProfile { Username = twice, WhoAmI = new EncoreUser() }, new UserPersonProfile { Username = twice, WhoAmI = new EncoreUser() } };
            EncoreSystemException failure = Assert.Throws<EncoreSystemException>(() => facade.CreateReferralAccount(new Company { Name = Unique("Clash ") }, clash, out adminUsername, out adminPassword, 1033));
            Assert.StartsWith("Could not create referral account: The user name " + twice + " is taken.", failure.Message);
            Assert.IsType<ArgumentException>(failure.InnerException);
        }

        /// <summary>
        /// Creates a message that began five minutes ago and ends at 14:30 in two days. The stored
        /// end moves to 23:59 of that day, and the read returns both dates without time. Each user
        /// id sees the text until it acknowledges, other users still see it, and deleting the
        /// message hides it from all.
        /// </summary>
        [Fact]
        public void SystemMessageIsShownUntilEachUserAcknowledgesIt()
        {
            RIAdminFacade facade = RIAdminFacade.Factory();
            string text = Unique("Maintenance tonight ");
            DateTime end = DateTime.Today.AddDays(2).AddHours(14).AddMinutes(30);

            Assert.Equal(Error.Success, facade.CreateSystemMessage(new SystemMessageData { Message = text, StartDate = DateTime.Now.AddMinutes(-5), EndDate = end }));
            Assert.Equal(end.Date.AddHours(23).AddMinutes(59), Db.SystemMessages.Single().EndDate);
            SystemMessageData read = facade.GetSystemMessage();
            Assert.Equal(text, read.Message);
            Assert.Equal(DateTime.Today, read.StartDate);
            Assert.Equal(end.Date, read.EndDate);

            Assert.Equal(text, facade.GetSystemMessage(7001));
            Assert.Equal(Error.Success, facade.AckSystemMessage(7001));
            Assert.Equal(string.Empty, facade.GetSystemMessage(7001));
            Assert.Equal(text, facade.GetSystemMessage(7002));

            Assert.Equal(Error.Success, facade.DeleteSystemMessage());
            Assert.Equal(string.Empty, facade.GetSystemMessage(7002));
        }

        /// <summary>
        /// Rows: empty text, 4001 characters, a start two days ahead with an end of tomorrow, and a
        /// period from three days ago to yesterday; each returns its error and adds no message.
        /// </summary>
        [Theory]
        [InlineData(0, 0, 1, Error.SysMsg_MessageMissing)]
        [InlineData(4001, 0, 1, Error.SysMsg_MessageTooLong)]
        [InlineData(10, 2, 1, Error.SysMsg_PeriodNegative)]
        [InlineData(10, -3, -1, Error.SysMsg_PeriodInThePast)]
        public void CreateSystemMessageReportsEachInvalidMessage(int length, int startDays, int endDays, Error expected)
        {
            int messages = Db.SystemMessages.Count;
            SystemMessageData message = new SystemMessageData { Message = new string('m', length), StartDate = DateTime.Today.AddDays(startDays), EndDate = DateTime.Today.AddDays(endDays) };

            Assert.Equal(expected, RIAdminFacade.Factory().CreateSystemMessage(message));
            Assert.Equal(messages, Db.SystemMessages.Count);
        }

        /// <summary>
        /// A user id of 0 or below makes GetSystemMessage throw EncoreException, while
        /// AckSystemMessage reports SysMsg_UserIdInvalid instead.
        /// </summary>
        [Theory]
        [InlineData(0)]
        [InlineData(-4)]
        public void NonPositiveUserIdThrowsOnGetAndIsReportedOnAck(int userId)
        {
            RIAdminFacade facade = RIAdminFacade.Factory();

            Assert.Throws<EncoreException>(() => facade.GetSystemMessage(userId));
            Assert.Equal(Error.SysMsg_UserIdInvalid, facade.AckSystemMessage(userId));
        }

        /// <summary>
        /// Two wizard companies and one made by CreateCompanyAccount share a prefix; only the
        /// wizard ones are returned, Dme before Lab. A type list narrows the result, and an empty
        /// list returns nothing. The city search "shelby" finds Shelbyville, so it matches part of
        /// the name regardless of case; only registered physicians are listed.
        /// </summary>
        [Fact]
        public void PartnerCompaniesOfficesAndPhysiciansAreFound()
        {
            string prefix = Unique("Partner");
            TestPrincipal.Set("partner-user", 0, -1, 0, OfficeTypes.DME);
            Office lab = WizardCompany(prefix + " Lab", CompanyTypes.SleepLab, OfficeTypes.SleepLab, "Springfield");
            Office dme = WizardCompany(prefix + " Dme", CompanyTypes.DME, OfficeTypes.DME, "Shelbyville");
            string username, password;
            Assert.Equal(Error.Success, Create(NewId(), NewId(), prefix + " NoWizard", "US", 1, out username, out password));
            ExternalEntityFacade facade = ExternalEntityFacade.Factory();

            Assert.Equal(new[] { dme.ParentCompany.Id, lab.ParentCompany.Id }, facade.GetExternalCompanies(prefix).Select(r => r.Company.Id));
            Assert.Equal(new[] { lab.ParentCompany.Id }, facade.GetExternalCompanies(prefix, new List<CompanyTypes> { CompanyTypes.SleepLab }).Select(r => r.Company.Id));
            Assert.Empty(facade.GetExternalCompanies(prefix, new List<CompanyTypes>()));

            Assert.Equal(new[] { lab.Id }, facade.GetExternalOfficesByFilter(OfficeTypes.SleepLab, OfficeSearchType.Name, prefix).Select(o => o.Id));
            Assert.Equal(new[] { dme.Id }, facade.GetExternalOfficesByFilter(OfficeTypes.DME, OfficeSearchType.City, "shelby").Where(o => o.Name.StartsWith(prefix)).Select(o => o.Id));
            // Springfield belongs to the sleep-lab office, so a DME search for that city must
            // return no prefixed office.
            Assert.DoesNotContain(facade.GetExternalOfficesByFilter(OfficeTypes.DME, OfficeSearchType.City, "Springfield"), o => o.Name.StartsWith(prefix));

            int companyId = lab.ParentCompany.Id;
            Db.Physicians.Add(new Database.PhysicianRow { Id = Db.NextIdentity("Persons"), Guid = Guid.NewGuid(), CompanyId = companyId, FirstName = "Reg", LastName = "Istered", IsRegistered = true });
            Db.Physicians.Add(new Database.PhysicianRow { Id = Db.NextIdentity("Persons"), Guid = Guid.NewGuid(), CompanyId = companyId, FirstName = "Un", LastName = "Listed" });
            Assert.Equal(new[] { "Istered" }, facade.GetExternalRegisteredPhysicians(companyId).Select(p => p.AssociatedPerson.LastName));
        }

        /// <summary>Three partner offices (companies A, B, C) authorized by a fresh company at access levels 3, 1, 2.</summary>
        private static string AuthorizeThreePartners()
        {
            string prefix = Unique("Auth");
            // The signed-in company id comes from Db.NextIdentity("Companies"); the authorizations
            // and the mappings in the test below are stored under this id.
            TestPrincipal.Set("auth-user", 0, Db.NextIdentity("Companies"), 0, OfficeTypes.DME);
            ExternalEntityFacade facade = ExternalEntityFacade.Factory();
            int level = 3;
            foreach (string letter in new[] { "A", "B", "C" })
            {
                Office office = WizardCompany(prefix + " " + letter, CompanyTypes.SleepLab, OfficeTypes.SleepLab, "Ogden");
                facade.InsertCompanyAuthorization(office.ParentCompany.Id, office.Id, level);
                // Cycles 3, 1, 2: from 3, 3 % 3 + 1 = 1, from 1 it gives 2, so A gets 3, B gets 1
                // and C gets 2.
                level = level % 3 + 1;
            }
            return prefix;
        }

        /// <summary>
        /// The prefix search returns the three partners by name, and an unknown GUID maps to 0.
        /// After A is raised to 7 and B is deleted, A and C remain; sorting by access level
        /// ascending with arguments 1 and 2 gives C (2) before A (7).
        /// </summary>
        [Fact]
        public void AuthorizationsAndMappingsAreKept()
        {
            string prefix = AuthorizeThreePartners();
            ExternalEntityFacade facade = ExternalEntityFacade.Factory();

            AuthorizationSearchResult found = facade.SearchAuthorizedCompanies(prefix);
            Assert.Equal(3, found.TotalRecords);
            Assert.Equal(new[] { prefix + " A", prefix + " B", prefix + " C" }, found.Authorizations.Select(a => a.CompanyName));
            AuthorizedCompany a0 = found.Authorizations[0], b0 = found.Authorizations[1];
            Assert.Equal(a0.CompanyId, facade.GetExternalCompanyIdByGuid(a0.CompanyGuid));
            Assert.Equal(0, facade.GetExternalCompanyIdByGuid(Guid.NewGuid()));

            facade.UpdateAuthorizationAccessLevel(a0.CompanyGuid, a0.OfficeGuid, 7);
            facade.DeleteCompanyAuthorization(b0.CompanyGuid, b0.OfficeGuid);
            found = facade.SearchAuthorizedCompanies(55, prefix);
            Assert.Equal(new[] { prefix + " A", prefix + " C" }, found.Authorizations.Select(a => a.CompanyName));
            Assert.Equal(7, found.Authorizations[0].AccessLevel);
            Assert.Empty(facade.SearchAuthorizedCompanies(Unique("none")).Authorizations);
            Assert.Equal(new[] { prefix + " C", prefix + " A" }, facade.SearchAuthorizedCompanies(prefix, "AccessLevel", SortDirection.Ascending, 1, 2).Authorizations.Select(a => a.CompanyName));

            // Read back from the thread principal so the mapping checks use the same company id
            // the facade stored them under.
            int companyId = ((Encore.DataContainers.Security.EncorePrincipal)System.Threading.Thread.CurrentPrincipal).EncoreIdentity.CompanyId;
            facade.InsertRegisteredPhysicianMapping(901);
            facade.InsertRegisteredSleepLabMapping(902);
            Assert.Contains(Db.RegisteredPhysicianMappings, m => m.CompanyId == companyId && m.MappedId == 901);
            Assert.Contains(Db.RegisteredSleepLabMappings, m => m.CompanyId == companyId && m.MappedId == 902);
            facade.DeleteRegisteredPhysicianMapping(901);
            facade.DeleteRegisteredSleepLabMapping(902);
            Assert.DoesNotContain(Db.RegisteredPhysicianMappings, m => m.CompanyId == companyId);
            Assert.DoesNotContain(Db.RegisteredSleepLabMappings, m => m.CompanyId == companyId);
        }
    }
}
