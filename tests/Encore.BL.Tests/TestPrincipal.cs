/*
 * Builds the fixtures the BL tests share. Set installs an EncoreIdentity as
 * Thread.CurrentPrincipal, and the New* helpers add companies, users and patients to the store
 * that Db returns, and offices through OfficeDataAccess. SignInToNewCompany chains these helpers
 * in dependency order, so each test gets its own company, office and login. Unique adds random
 * suffixes to names and ids so that rows from different tests in the shared store do not collide.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using Encore.DAL.SQLServer;
using Encore.DataContainers;
using Encore.DataContainers.BusinessUnits;
using Encore.DataContainers.People;
using Encore.DataContainers.Security;

namespace Encore.BL.Tests
{
    /// <summary>
    /// Sets the thread principal the way the web application does after login, and the setup the tests share.
    /// </summary>
    internal static class TestPrincipal
    {
        /// <summary>
        /// Replaces whatever principal the current thread had. When a test calls SignInToNewCompany
        /// twice, the second identity is the one the facades see. The returned identity carries the
        /// ids that tests use to seed rows.
        /// </summary>
        public static EncoreIdentity Set(string name, int userId, int companyId, int officeId, OfficeTypes officeType, params EncoreRoleType[] roles)
        {
            EncoreIdentity identity = new EncoreIdentity
            {
                Name = name,
                UserId = userId,
                CompanyId = companyId,
                OfficeId = officeId,
                OfficeType = officeType
            };
            identity.Roles.AddRange(roles);
            Thread.CurrentPrincipal = new EncorePrincipal(identity);
            return identity;
        }

        public static Database Db
        {
            get { return Database.Current; }
        }

        public static string Unique(string prefix)
        {
            // The "N" format gives 32 hex digits with no hyphens, and the first 10 are kept, so
            // Unique("Co") yields "Co" followed by 10 random hex characters.
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 10);
        }

        public static Company NewCompany(Country country = Country.US, string name = null)
        {
            Company company = new Company { Id = Db.NextIdentity("Companies"), Name = name ?? Unique("Co"), ShippedToCountry = country };
            Db.Companies.Add(company);
            return company;
        }

        public static int NewOffice(int companyId, OfficeTypes type, bool registered = true, string name = null, string externalId = null)
        {
            // ParentCompany is a stub that holds only the id. The office id comes back from
            // AddOffice, not from NextIdentity.
            Office office = new Office { Name = name ?? Unique("Office"), Type = type, IsRegistered = registered, ExternalId = externalId, ParentCompany = new Company { Id = companyId }, TimeZoneId = 3 };
            return new OfficeDataAccess().AddOffice(office);
        }

        public static UserRow NewUser(int companyId, int officeId, UserStatus status = UserStatus.Active, params EncoreRoleType[] roles)
        {
            // The fixed names F and L are what the company user report later prints for this
            // login.
            UserRow user = new UserRow { UserName = Unique("user"), CompanyId = companyId, OfficeId = officeId, Status = status, FirstName = "F", LastName = "L" };
            user.Roles.AddRange(roles);
            Db.InsertUser(user);
            return user;
        }

        /// <summary>A fresh company with one office of the type and a login in it, signed in.</summary>
        public static EncoreIdentity SignInToNewCompany(EncoreRoleType role = EncoreRoleType.OfficeAdmin, OfficeTypes officeType = OfficeTypes.DME)
        {
            // Each step needs the id from the step before it. The role is given only to the
            // signed-in identity, because NewUser is called here without roles.
            Company company = NewCompany();
            int officeId = NewOffice(company.Id, officeType);
            UserRow user = NewUser(company.Id, officeId);
            return Set(user.UserName, user.Id, company.Id, officeId, officeType, role);
        }

        /// <summary>A patient stored straight in the data tier.</summary>
        public static Patient NewPatientRow(int companyId, int officeId, string lastName, int sleepLabId = 0, int startOfDayHour = 0)
        {
            // The id comes from the "Persons" sequence, the same one that NewPatientId and the
            // clinician rows draw from.
            Patient patient = new Patient { PatientID = Db.NextIdentity("Persons"), GUID = Guid.NewGuid(), CompanyPatientId = Unique("UUID") };
            patient.AssociatedPerson.FirstName = "Pat";
            patient.AssociatedPerson.LastName = lastName;
            patient.DmeOffice.Id = officeId;
            patient.SleepLab.Id = sleepLabId;
            // StartOfDayHour is stored with the row so that therapy-day tests can give a patient a
            // day that starts at a set hour.
            Db.Patients.Add(new PatientRow { Patient = patient, CompanyId = companyId, Active = true, StartOfDayHour = startOfDayHour });
            return patient;
        }

        public static byte[] Png(int width, int height)
        {
            using (Bitmap bitmap = new Bitmap(width, height))
            using (Graphics graphics = Graphics.FromImage(bitmap))
            using (MemoryStream stream = new MemoryStream())
            {
                // Fills every pixel red. ToArray below copies the bytes out before the using
                // blocks dispose the stream.
                graphics.Clear(Color.Red);
                bitmap.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }
    }
}
