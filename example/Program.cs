/*
 * Runs one end-to-end pass through the business layer, one step after another, each step using ids
 * set by the step before it. It creates a company with one clinician login and reads back
 * company.Id, adds an office to that company, and builds an EncorePrincipal from the stored
 * profile, the company and the office. It then puts that principal on the thread, so the patient,
 * reminder, MyDay and report calls that follow run as that user. Finally it prints the MyDay tree,
 * the patient's reminders and the reminder CSV. Main returns 0, or 1 at the first office, patient
 * or reminder save that is refused.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Encore.BL.Interface.DataTransferObjects;
using Encore.BL.Security;
using Encore.DataContainers;
using Encore.DataContainers.BusinessUnits;
using Encore.DataContainers.Communications;
using Encore.DataContainers.Entity;
using Encore.DataContainers.People;
using Encore.DataContainers.Security;
using Microsoft.Practices.EnterpriseLibrary.Validation;

namespace Encore.BL.Example
{
    /// <summary>
    /// Does the web application's part: creates a company with a DME clinician login and an
    /// office, signs the clinician in on the thread principal, then adds a patient and a reminder
    /// and prints the MyDay tree, the patient's reminders and the reminder CSV of the patient.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Used both for the printed patient names and as the name format of the CSV export, so the
        /// console and the export format names the same way.
        /// </summary>
        private const string NameFormat = "%LastName%, %FirstName%";

        /// <summary>
        /// Exit code 0 after all output. Exit code 1 from Fail when the office, the patient or the
        /// reminder is refused. Account creation has no validation check here.
        /// </summary>
        public static int Main()
        {
            // A company with one DME clinician login, as the referral-account sign-up creates it.
            Company company = new Company { Name = "Example Sleep Care", SoldToCompanyId = "500100", ShipToCompanyId = "500200", FeatureSetID = 1, ShippedToCountry = Country.US };
            UserPersonProfile clinician = new UserPersonProfile { Username = "ann.lee", Status = UserStatus.Active, WhoAmI = new EncoreUser { FirstName = "Ann", LastName = "Lee", Title = "RN" } };
            // The role is added to WhoAmI.Roles after construction. The identity built later
            // copies its Roles from the stored profile, not from this object.
            clinician.WhoAmI.Roles.Add(EncoreRoleType.DMEClinician);
            string adminUsername, adminPassword;
            RIAdminFacade.Factory().CreateReferralAccount(company, new List<UserPersonProfile> { clinician }, out adminUsername, out adminPassword, 1033);
            Console.WriteLine("Company {0} (id {1}), admin login {2}, clinician login {3}", company.Name, company.Id, adminUsername, clinician.Username);

            OfficeDetail office = new OfficeDetail { OfficeName = "Example Sleep Care North", OfficeType = OfficeTypes.DME, CompanyId = company.Id, TimeZoneId = 2 };
            int officeId;
            // The office id comes back through the out parameter and is used only when the results
            // are valid.
            ValidationResults officeResults = new OfficeManagement().AddOffice(office, out officeId);
            if (!officeResults.IsValid)
            {
                return Fail("office", officeResults);
            }
            Console.WriteLine("Office {0} (id {1})", office.OfficeName, officeId);

            // Sign-in: the web application puts the user's identity on the thread.
            UserPersonProfile profile = UserFacade.Factory().GetProfile(clinician.Username);
            // UserId and Roles come from the profile read back by user name, not from the
            // clinician object passed in. CompanyId and OfficeId come from the two steps above.
            EncoreIdentity identity = new EncoreIdentity
            {
                Name = profile.Username, UserId = profile.WhoAmI.Id, CompanyId = company.Id, OfficeId = officeId,
                OfficeType = office.OfficeType, CompanyCountry = company.ShippedToCountry, Roles = profile.WhoAmI.Roles
            };
            EncorePrincipal principal = new EncorePrincipal(identity);
            // Must come before the patient, reminder and MyDay calls. Code such as
            // CPAPDeviceManagement casts Thread.CurrentPrincipal.Identity to EncoreIdentity, so a
            // principal of another kind would fail there.
            Thread.CurrentPrincipal = principal;

            Patient patient = new Patient { CompanyPatientId = "EX-0001" };
            patient.AssociatedPerson.FirstName = "Pat";
            patient.AssociatedPerson.LastName = "Morgan";
            // The patient is linked to its office and primary clinician only by ids: the new
            // office, and the clinician's person id from the stored profile.
            patient.DmeOffice.Id = officeId;
            patient.PrimaryClinician.AssociatedPerson.Id = profile.WhoAmI.Id;
            ValidationResults patientResults;
            // AddPatient reports failure through its bool. Its ValidationResults come back through
            // the out parameter for Fail to print.
            if (!PatientFacade.Factory().AddPatient(patient, new EntitySettings(), out patientResults))
            {
                return Fail("patient", patientResults);
            }
            // PatientID is read after AddPatient and is used again for the reminder, the reminder
            // list and, through GUID, the CSV export.
            Console.WriteLine("Patient {0} (id {1})", patient.AssociatedPerson.GetFullName(NameFormat), patient.PatientID);

            // Due a week after today, for example a run on the 1st gives a due date on the 8th.
            Reminder reminder = new Reminder { ReminderText = "Check mask fit", DueDate = DateTime.Today.AddDays(7) };
            reminder.Patient.PatientID = patient.PatientID;
            ValidationResults reminderResults = ReminderFacade.Factory().Save(reminder);
            if (!reminderResults.IsValid)
            {
                return Fail("reminder", reminderResults);
            }

            Console.WriteLine();
            Console.WriteLine("MyDay:");
            // The list is flat: each node carries its Parent and Children. Only the roots are
            // printed here, and PrintNode walks down from them, so each node is printed under its
            // root.
            IList<MyDayNavDataItem> tree = MyDayManagement.GetInstance().CreateNavigationDataSource(PatientSearchType.LastName, principal, Status.All);
            foreach (MyDayNavDataItem node in tree.Where(n => n.Parent == null))
            {
                PrintNode(node, 1);
            }

            Console.WriteLine();
            Console.WriteLine("Reminders of {0}:", patient.AssociatedPerson.GetFullName(NameFormat));
            // Status.All is passed here, as it is for the MyDay tree, instead of a narrower
            // status.
            foreach (Reminder stored in ReminderFacade.Factory().GetRemindersByPatient(patient.PatientID, Status.All))
            {
                Console.WriteLine("  {0:yyyy-MM-dd}  {1}", stored.DueDate, stored.ReminderText);
            }

            Console.WriteLine();
            Console.WriteLine("Reminder CSV of the patient:");
            // The report and the patient are chosen by string key/value pairs: reportType names
            // the report and pgid carries the patient's GUID as a string.
            MemoryStream csv = BusinessReportFacade.Factory().GetCSVExportDetails(new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("reportType", "RemindersByPatient"),
                new KeyValuePair<string, string>("pgid", patient.GUID.ToString())
            }, NameFormat);
            // The stream's bytes are decoded as UTF-8 and trailing whitespace is trimmed before
            // printing.
            Console.WriteLine(Encoding.UTF8.GetString(csv.ToArray()).TrimEnd());
            return 0;
        }

        /// <summary>
        /// Indents two spaces per level: roots, called with depth 1, get 2 spaces and their
        /// children 4. Each node prints its Value and Count, then recurses into every child one
        /// level deeper.
        /// </summary>
        private static void PrintNode(MyDayNavDataItem node, int depth)
        {
            Console.WriteLine("{0}{1} ({2})", new string(' ', depth * 2), node.Value, node.Count);
            foreach (MyDayNavDataItem child in node.Children)
            {
                PrintNode(child, depth + 1);
            }
        }

        private static int Fail(string what, ValidationResults results)
        {
            // Prints only the Key of each validation result, joined with "; ". Returns 1 so Main
            // can pass it on as the exit code.
            Console.WriteLine("The {0} was refused: {1}", what, string.Join("; ", results.Select(r => r.Key)));
            return 1;
        }
    }
}
