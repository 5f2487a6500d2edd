/*
 * Exercises the therapy-data, compliance and report facades by seeding rows straight into the
 * tables of Db, calling a facade and asserting on what comes back. Most tests first sign in to a
 * fresh company through TestPrincipal. Several also add rows for a second company to show that the
 * facades keep to the signed-in one. Report methods return a MemoryStream that Csv turns into
 * lines. WithSemicolonCulture runs them with ";" as the culture's list separator so fields split
 * on ";", and expected headings come from the BL resource strings rather than from literal text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Resources;
using System.Text;
using System.Threading;
using Encore.DAL.SQLServer;
using Encore.DataContainers;
using Encore.DataContainers.Communications;
using Encore.DataContainers.Entity;
using Encore.DataContainers.People;
using Encore.DataContainers.Security;
using Xunit;
using static Encore.BL.Tests.TestPrincipal;

namespace Encore.BL.Tests
{
    /// <summary>
    /// Therapy-data, compliance and report jobs (J46-J52) through PatientTherapyDataFacade,
    /// BusinessReportFacade and BusinessTherapyReportFacade.
    /// </summary>
    public class TherapyAndReportTests
    {
        /// <summary>
        /// Reads the BL assembly's resources, so expected headings and labels are not hard-coded
        /// and follow the current UI culture.
        /// </summary>
        private static readonly ResourceManager Resources = new ResourceManager("Encore.BL.Properties.Resources", typeof(BusinessReportFacade).Assembly);

        private static string R(string name)
        {
            return Resources.GetString(name);
        }

        private static void Row<T>(List<Database.ReportRow<T>> table, int companyId, T details)
        {
            // Tags a report row with its company. Tests add rows for another company to check that
            // the facade filters on CompanyId.
            table.Add(new Database.ReportRow<T> { CompanyId = companyId, Details = details });
        }

        private static void UseNHSNumber(EncoreIdentity identity, bool on)
        {
            // Adds an office-level setting row for the identity's office. The demographics and
            // Medicare tests expect this setting to switch the patient-id heading and the number
            // format.
            Db.EntitySettingValues.Add(new Database.EntitySettingRow { Level = EntityHierarchyLevel.Office, EntityId = identity.OfficeId, Name = EntitySettingDefinitions.UseNHSNumber.Name, Value = on });
        }

        /// <summary>Runs the action under a culture whose list separator is ";".</summary>
        private static string[] WithSemicolonCulture(Func<MemoryStream> report)
        {
            CultureInfo old = Thread.CurrentThread.CurrentCulture;
            // The invariant culture is read-only, so it must be cloned before its list separator
            // can change. Its short date pattern is MM/dd/yyyy, which is the form the report tests
            // expect for dates.
            CultureInfo culture = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            culture.TextInfo.ListSeparator = ";";
            Thread.CurrentThread.CurrentCulture = culture;
            try
            {
                // report() runs inside the try so the report is built while the separator is ";".
                // The finally block restores the old culture even if the report throws, so later
                // tests on the thread are unaffected.
                return Csv(report());
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = old;
            }
        }

        private static int NewPatientId()
        {
            // Only reserves an id from the "Persons" sequence and stores no patient row. The
            // therapy tests need a row only where time zone or start of day matter.
            return Db.NextIdentity("Persons");
        }

        private static void AddSession(int patientId, DateTime start, TimeSpan length, bool oximetry = false, bool waveform = false)
        {
            // End is start plus length, so a 7-hour session starting at 22:00 ends at 05:00 the
            // next day.
            Db.TherapySessions.Add(new Database.TherapySessionRow { PatientId = patientId, Start = start, End = start + length, HasOximetry = oximetry, HasWaveform = waveform });
        }

        private static void AddDownload(int patientId, string unit, string description, DateTime last, bool suspect = false)
        {
            Db.TherapyDownloads.Add(new Database.TherapyDownloadRow { PatientId = patientId, Data = new TherapyData { UnitModel = unit, UnitModeDescription = description, LastSessionTime = last, Suspect = suspect } });
        }

        #region J46-J48 therapy data and compliance

        /// <summary>
        /// Exclude and include calls are expected to act as a set per patient. The duplicate d2
        /// collapses, later calls override earlier ones, and the result comes back ascending
        /// whatever the order of insertion.
        /// </summary>
        [Fact]
        public void TherapyDays_ExcludedDaysAreInactiveUntilIncluded_WaveformDaysListed()
        {
            PatientTherapyDataFacade facade = PatientTherapyDataFacade.Factory();
            int patientId = NewPatientId();
            DateTime d1 = new DateTime(2023, 3, 1), d2 = new DateTime(2023, 3, 2), d3 = new DateTime(2023, 3, 3);

            facade.ExcludeDays(patientId, new List<DateTime> { d2, d1, d2, d3 });
            facade.IncludeDays(patientId, new List<DateTime> { d3 });
            facade.IncludeDay(patientId, d2);
            facade.ExcludeDay(patientId, d3);

            // Trace: excluded {d1, d2, d3}, then d3 and d2 included, then d3 excluded again, which
            // leaves d1 and d3.
            Assert.Equal(new[] { d1, d3 }, facade.GetInactiveDaysByPatient(patientId));

            AddSession(patientId, d2.AddHours(22), TimeSpan.FromHours(7), waveform: true);
            AddSession(patientId, d1.AddHours(22), TimeSpan.FromHours(7), waveform: true);
            AddSession(patientId, d3.AddHours(22), TimeSpan.FromHours(7));
            // Waveform days follow the session date even though d1 is excluded, and they come back
            // ascending although d2 was added first. d3 is missing because its session has no
            // waveform.
            Assert.Equal(new[] { d1, d2 }, facade.GetWaveFormDataDaysByPatient(patientId));
        }

        /// <summary>
        /// Downloads are added out of time order. The threaded list is expected to merge the three
        /// A downloads into one entry, while raw keeps every download.
        /// </summary>
        [Fact]
        public void TherapyData_AdjacentSameUnitMerged_LatestSessionAndSuspectKept_RawStaysWhole()
        {
            PatientTherapyDataFacade facade = PatientTherapyDataFacade.Factory();
            int patientId = NewPatientId();
            DateTime t = new DateTime(2023, 5, 1, 6, 0, 0);
            AddDownload(patientId, "B", "Bi-Level", t);
            AddDownload(patientId, "A", "CPAP first", t);
            AddDownload(patientId, "A", "CPAP last", t.AddDays(2));
            AddDownload(patientId, "A", "CPAP middle", t.AddDays(1), suspect: true);

            IList<TherapyData> raw, threaded;
            facade.GetAvailableTherapyData(patientId, out raw, out threaded);

            Assert.Equal(new[] { "A", "B" }, threaded.Select(d => d.UnitModel));
            // The merged entry takes the last session time and description of the latest A
            // download. Suspect is true because one merged download, the middle one, was suspect.
            Assert.Equal(t.AddDays(2), threaded[0].LastSessionTime);
            Assert.Equal("CPAP last", threaded[0].UnitModeDescription);
            Assert.True(threaded[0].Suspect);
            // Raw lists the A downloads in time order (t, t+1, t+2), then B, with no merging.
            Assert.Equal(new[] { "A", "A", "A", "B" }, raw.Select(d => d.UnitModel));
            Assert.Equal(new[] { false, true, false, false }, raw.Select(d => d.Suspect));
            Assert.Equal(new[] { t, t.AddDays(1), t.AddDays(2), t }, raw.Select(d => d.LastSessionTime));

            // Compliance downloads are expected to be all four raw downloads.
            Assert.Equal(4, facade.GetComplianceDownloads(patientId).Count);

            int other = NewPatientId();
            // The unit is the same throughout. "cpap" and "CPAP" are expected to merge into one
            // entry that keeps the later description and its suspect flag, while "Bi-Level" starts
            // a new entry.
            AddDownload(other, "A", "cpap", t);
            AddDownload(other, "A", "CPAP", t.AddDays(1), suspect: true);
            AddDownload(other, "A", "Bi-Level", t.AddDays(2));
            IList<TherapyData> merged = facade.GetAvailableTherapyData(other);
            Assert.Equal(new[] { "CPAP", "Bi-Level" }, merged.Select(d => d.UnitModeDescription));
            Assert.Equal(new[] { t.AddDays(1), t.AddDays(2) }, merged.Select(d => d.LastSessionTime));
            Assert.True(merged[0].Suspect);
        }

        /// <summary>
        /// Usage comes back in whole days with part days rounded up: 2.25 days gives 3, and exactly
        /// 2 days gives 2.
        /// </summary>
        [Theory]
        [InlineData(2.25, 3)]
        [InlineData(2.0, 2)]
        [InlineData(0.0, 0)]
        public void UsageDays_PartDaysRoundUp(double usageDays, int expected)
        {
            PatientTherapyDataFacade facade = PatientTherapyDataFacade.Factory();
            int patientId = NewPatientId();
            // Zero usage is modelled by adding no session at all rather than a zero-length one.
            if (usageDays > 0)
            {
                AddSession(patientId, new DateTime(2023, 6, 1, 22, 0, 0), TimeSpan.FromDays(usageDays));
            }

            Assert.Equal(expected, facade.GetUsageTime(patientId));
        }

        [Fact]
        public void UsageDaysWithSleepZone_CountTherapyDaysInPatientTime()
        {
            PatientTherapyDataFacade facade = PatientTherapyDataFacade.Factory();
            int patientId = NewPatientId();
            // 23:00 and 01:00 UTC the next night; at UTC-2 with days starting at noon both
            // belong to the same therapy day, and a session three days on makes it four days.
            AddSession(patientId, new DateTime(2023, 6, 1, 23, 0, 0), TimeSpan.FromHours(1));
            AddSession(patientId, new DateTime(2023, 6, 2, 1, 0, 0), TimeSpan.FromHours(6));
            // 12 is the start-of-day hour and -2 the UTC offset. 23:00 UTC is 21:00 local, and
            // 01:00 UTC the next night is 23:00 local, so both fall after noon on the first day.
            Assert.Equal(1, facade.GetUsageTimeWithSleepZone(patientId, 12, -2));
            AddSession(patientId, new DateTime(2023, 6, 5, 1, 0, 0), TimeSpan.FromHours(6));
            // The third session is at 23:00 local three days later. The count is therefore the
            // span from the first therapy day to the last, inclusive, which is 4, not the 2 days
            // that have sessions.
            Assert.Equal(4, facade.GetUsageTimeWithSleepZone(patientId, 12, -2));
            // A patient with no sessions gives 0.
            Assert.Equal(0, facade.GetUsageTimeWithSleepZone(NewPatientId(), 12, -2));
        }

        [Fact]
        public void LastComplianceDate_InPatientTimeZoneAndTherapyDay()
        {
            EncoreIdentity identity = SignInToNewCompany();   // offices are in time zone 3, UTC-6
            PatientTherapyDataFacade facade = PatientTherapyDataFacade.Factory();
            // A stored patient row is used here so that the patient has an office and a
            // StartOfDayHour of 12 for the facade to work from.
            int patientId = NewPatientRow(identity.CompanyId, identity.OfficeId, "Day", startOfDayHour: 12).PatientID;
            // With no sessions yet, the result is null rather than a default date.
            Assert.Null(facade.GetLastComplianceDate(patientId));

            // 03:00 UTC is 21:00 local on the previous calendar day, which is after noon, so this
            // session counts on that earlier day.
            AddSession(patientId, new DateTime(2023, 6, 1, 3, 0, 0), TimeSpan.FromHours(6));
            AddSession(patientId, new DateTime(2023, 6, 2, 17, 0, 0), TimeSpan.FromHours(6));

            // 17:00 UTC on 2 June is 11:00 local, before the noon start of the therapy day.
            Assert.Equal(new DateTime(2023, 6, 1), facade.GetLastComplianceDate(patientId));
        }

        [Fact]
        public void ComplianceSummary_OximetryAndFirstDate_FromSessions()
        {
            PatientTherapyDataFacade facade = PatientTherapyDataFacade.Factory();
            int patientId = NewPatientId();
            DateTime first = new DateTime(2023, 7, 1, 22, 0, 0);
            // Both checks run before any session exists: there is no first date and no oximetry.
            Assert.Null(facade.GetFirstComplianceDateByPatient(patientId));
            Assert.False(facade.IsOximetryDataAvailable(patientId));

            AddSession(patientId, first, TimeSpan.FromHours(5));
            AddSession(patientId, first.AddDays(1), TimeSpan.FromHours(2), oximetry: true);
            AddSession(patientId, first.AddDays(2), TimeSpan.FromHours(6));
            // Excludes the third day, so its 6-hour session should drop out of the summarized
            // figures.
            facade.ExcludeDay(patientId, first.AddDays(2).Date);

            // The first compliance date keeps the session's start time, not just its date.
            Assert.Equal(first, facade.GetFirstComplianceDateByPatient(patientId));
            Assert.True(facade.IsOximetryDataAvailable(patientId));
            // The compliance summary exists only after UpdateAllPatientSummarizedData runs, so
            // before that the lookup returns null.
            Assert.Null(facade.GetPatientCompliance(patientId));

            facade.UpdateAllPatientSummarizedData(patientId);
            PatientCompliance compliance = facade.GetPatientCompliance(patientId, "anyone", null);

            // Worked figures: the days with usage are the 5-hour and 2-hour days, since the
            // excluded 6-hour day is left out, for a total of 7 hours. Only the 5-hour day counts
            // as compliant; the 2-hour day does not.
            Assert.Equal(2, compliance.DaysWithUsage);
            Assert.Equal(1, compliance.CompliantDays);
            Assert.Equal(7.0, compliance.TotalUsageHours, 3);
        }

        /// <summary>
        /// Covers the three interaction kinds. Each insert is expected to fill in InteractionID on
        /// the object passed in.
        /// </summary>
        [Fact]
        public void ComplianceInteractions_VicVic90AndPhoneIn_InsertedAndReadBack()
        {
            SignInToNewCompany();
            PatientTherapyDataFacade facade = PatientTherapyDataFacade.Factory();
            int patientId = NewPatientId();
            DateTime day = new DateTime(2023, 8, 1);

            ComplianceVICInteractionData vic = new ComplianceVICInteractionData { PatientID = patientId, InteractionDate = day };
            facade.InsertComplianceVICData(vic, "clinician");
            Assert.NotEqual(0, vic.InteractionID);
            // An interaction with only its header row is incomplete until details are inserted for
            // the same InteractionID. The details also replace the interaction date.
            Assert.False(facade.IsPatientTherapyInteractionComplete(vic.InteractionID));
            facade.InsertComplianceVICDetails(new ComplianceVICInteractionData { InteractionID = vic.InteractionID, PatientID = patientId, InteractionDate = day.AddDays(1) }, 1, "clinician");
            Assert.True(facade.IsPatientTherapyInteractionComplete(vic.InteractionID));
            Assert.Equal(day.AddDays(1), facade.GetComplianceVICDataByInteraction(vic.InteractionID).InteractionDate);
            Assert.Equal(vic.InteractionID, facade.GetComplianceVICDataByPatient(patientId).InteractionID);

            ComplianceVIC90InteractionData older = new ComplianceVIC90InteractionData { PatientID = patientId, InteractionDate = day };
            ComplianceVIC90InteractionData newer = new ComplianceVIC90InteractionData { PatientID = patientId, InteractionDate = day.AddDays(90) };
            // The newer interaction is inserted first, so "latest" must come from InteractionDate,
            // not from insertion order.
            facade.InsertComplianceVIC90Data(newer, "clinician");
            facade.InsertComplianceVIC90Data(older, "clinician");
            Assert.Equal(newer.InteractionID, facade.GetComplianceVIC90DataLatestByPatient(patientId).InteractionID);
            Assert.Equal(day, facade.GetComplianceVIC90DataByInteraction(older.InteractionID).InteractionDate);
            // Current-and-previous returns the given interaction followed by the one before it.
            // The oldest has no previous, so only one id comes back.
            Assert.Equal(new[] { newer.InteractionID, older.InteractionID }, facade.GetComplianceVIC90DataCurrentAndPreviousByInteraction(patientId, newer.InteractionID).Select(v => v.InteractionID));
            Assert.Equal(new[] { older.InteractionID }, facade.GetComplianceVIC90DataCurrentAndPreviousByInteraction(patientId, older.InteractionID).Select(v => v.InteractionID));

            PhoneInComplianceInteractionData phoneIn = new PhoneInComplianceInteractionData { PatientID = patientId, InteractionDate = day, TotalDays = 30 };
#pragma warning disable 618
            facade.InsertPhoneInData(phoneIn);
#pragma warning restore 618
            Assert.Equal(30, facade.GetPhoneInDataByInteraction(phoneIn.InteractionID).TotalDays);
            Assert.Equal(phoneIn.InteractionID, facade.GetPhoneInData(patientId).InteractionID);
            // The phone-in id also maps back to its patient through PatientFacade.
            Assert.Equal(patientId, PatientFacade.Factory().GetPatientIDByInteractionID(phoneIn.InteractionID));
        }

        [Theory]
        [InlineData(30, 20, 10, 150, 10, true)]   // checksum right: (30+20+10+150) mod 100
        [InlineData(30, 20, 10, 150, 11, true)]   // checksum wrong: tolerated
        [InlineData(30, 20, 10, 150, 100, true)]  // checksum out of range: tolerated
        [InlineData(30, 31, 10, 150, 21, false)]  // more days with usage than days
        [InlineData(30, 20, 21, 150, 21, false)]  // more compliant days than days with usage
        [InlineData(30, 31, 10, 150, 0, false)]   // another failure beside a checksum failure
        public void PhoneInDetails_InsertedUnlessAFailureOtherThanChecksum(int totalDays, int daysWithUsage, int compliantDays, int hours, int checksum, bool inserted)
        {
            // A sign-in is needed because the details insert takes the company id and user name of
            // the identity.
            EncoreIdentity identity = SignInToNewCompany();
            PatientTherapyDataFacade facade = PatientTherapyDataFacade.Factory();
            int patientId = NewPatientId();
            PhoneInComplianceInteractionData call = new PhoneInComplianceInteractionData { PatientID = patientId, InteractionDate = DateTime.Today };
            facade.InsertPhoneInData(call, identity.Name);

            PhoneInComplianceInteractionData details = new PhoneInComplianceInteractionData
            {
                InteractionID = call.InteractionID, PatientID = patientId, InteractionDate = DateTime.Today,
                TotalDays = totalDays, DaysWithUsage = daysWithUsage, CompliantDays = compliantDays, UsageHours = hours, Checksum = checksum
            };
            bool isValid;
            // isValid, the completion of the interaction and the stored TotalDays are expected to
            // agree. When the details are rejected, the header row stays without details and reads
            // TotalDays 0.
            facade.InsertPhoneInDataDetails(details, identity.CompanyId, identity.Name, out isValid);

            Assert.Equal(inserted, isValid);
            Assert.Equal(inserted, facade.IsPatientTherapyInteractionComplete(call.InteractionID));
            Assert.Equal(inserted ? totalDays : 0, facade.GetPhoneInDataByInteraction(call.InteractionID).TotalDays);
        }

        #endregion

        #region J49-J52 reports

        [Fact]
        public void ReportLists_MaskReplacementWithinThirtyDays_DemographicsAndCliniciansOfTheCompany()
        {
            // Signs in twice so that the second company is current, while the first supplies rows
            // that must not appear.
            EncoreIdentity other = SignInToNewCompany();
            EncoreIdentity identity = SignInToNewCompany();
            BusinessReportFacade facade = BusinessReportFacade.Factory();
            // Offsets are in days from today. The window is expected to run from 0 to 30
            // inclusive, so -1 and 31 drop out and the rest come back in date order: M0, M12, M30.
            foreach (int days in new[] { 30, -1, 31, 0, 12 })
            {
                Row(Db.MaskReplacementRows, identity.CompanyId, new MaskReplacementDetails { Mask = "M" + days, ReplacementDate = DateTime.Today.AddDays(days) });
            }
            // Due today, but for the other company, so it must be filtered out.
            Row(Db.MaskReplacementRows, other.CompanyId, new MaskReplacementDetails { Mask = "Other", ReplacementDate = DateTime.Today });
            Row(Db.FullDemographicsRows, identity.CompanyId, new FullDemographicsDetails { LastName = "Mine" });
            Row(Db.FullDemographicsRows, other.CompanyId, new FullDemographicsDetails { LastName = "Other" });
            Db.Clinicians.Add(new Database.ClinicianRow { Id = Db.NextIdentity("Persons"), CompanyId = identity.CompanyId, FirstName = "Zoe", LastName = "Young" });
            Db.Clinicians.Add(new Database.ClinicianRow { Id = Db.NextIdentity("Persons"), CompanyId = identity.CompanyId, FirstName = "Al", LastName = "Able" });
            Db.Clinicians.Add(new Database.ClinicianRow { Id = Db.NextIdentity("Persons"), CompanyId = other.CompanyId, FirstName = "No", LastName = "Body" });

            Assert.Equal(new[] { "M0", "M12", "M30" }, facade.GetMaskReplacementCandidates().Select(m => m.Mask));
            Assert.Equal(new[] { "Mine" }, facade.GetFullDemographics().Select(d => d.LastName));
            // Item3 of each tuple holds the last name. The current company's two clinicians come
            // back sorted by it, and the other company's clinician does not appear.
            Assert.Equal(new[] { "Able", "Young" }, facade.GetClinicians(identity.Name).Select(c => c.Item3));
        }

        private static string[] Csv(MemoryStream stream)
        {
            // Takes ownership of the stream and disposes it. It decodes UTF-8, turns CRLF into LF
            // and trims trailing newlines, so the final line break does not add an empty line.
            using (stream)
            {
                return Encoding.UTF8.GetString(stream.ToArray()).Replace("\r\n", "\n").TrimEnd('\n').Split('\n');
            }
        }

        [Fact]
        public void ReminderCsv_ByUserAndByPatient_HeadersFromResources()
        {
            // The sleep-lab company is signed in last, so reminders are inserted and read as the
            // lab user. One patient belongs to the lab; the other belongs to the DME company but
            // names the lab office as its sleep lab.
            EncoreIdentity dme = SignInToNewCompany();
            EncoreIdentity lab = SignInToNewCompany(officeType: OfficeTypes.SleepLab);
            Patient referred = NewPatientRow(dme.CompanyId, dme.OfficeId, "Smith", lab.OfficeId);
            Patient own = NewPatientRow(lab.CompanyId, lab.OfficeId, "Own");
            Reminder call = new Reminder { ReminderText = "Call \"Bob\", today", DueDate = DateTime.Today.AddDays(3) };
            call.Patient.PatientID = referred.PatientID;
            Reminder visit = new Reminder { ReminderText = "Visit", DueDate = DateTime.Today.AddDays(4) };
            visit.Patient.PatientID = own.PatientID;
            ReminderFacade.Factory().InsertReminder(call, lab.Name, lab.CompanyId);
            ReminderFacade.Factory().InsertReminder(visit, lab.Name, lab.CompanyId);
            BusinessReportFacade facade = BusinessReportFacade.Factory();
            // This report runs without the semicolon culture, and its header is expected
            // comma-joined with each heading quoted.
            string header = string.Join(",", new[] { "FullName", "PatientID", "DueDate", "ReminderText", "Clinician", "SleepDoctor", "SleepLab", "PatientHomePhone", "ReminderStatus" }
                .Select(c => "\"" + R("ReminderReportCol_" + c) + "\""));

            // The name format "%LastName%, %FirstName%" turns the referred patient into "Smith,
            // Pat", and status "all" keeps reminders of any status.
            string[] byUser = Csv(facade.GetCSVExportDetails(new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("reportType", "RemindersByUser"), new KeyValuePair<string, string>("status", "all")
            }, "%LastName%, %FirstName%"));
            string[] byPatient = Csv(facade.GetCSVExportDetails(new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("reportType", "RemindersByPatient"), new KeyValuePair<string, string>("pgid", own.GUID.ToString())
            }, "%LastName%, %FirstName%"));

            // By user: every reminder of the user that the user may read.
            Assert.Equal(3, byUser.Length);
            Assert.Equal(header, byUser[0]);
            string referredLine = byUser.Single(l => l.StartsWith("\"Smith, Pat\",\"" + referred.CompanyPatientId + "\","));
            // The quotes inside the reminder text are doubled, and the comma stays inside the
            // quoted field. A new reminder reads as Pending.
            Assert.Contains(",\"Call \"\"Bob\"\", today\",", referredLine);
            Assert.EndsWith(",\"Pending\"", referredLine);
            Assert.Contains(byUser, l => l.StartsWith("\"Own, Pat\","));
            // Filtering by the lab patient's GUID ("pgid") leaves the header and that patient's
            // single reminder.
            Assert.Equal(2, byPatient.Length);
            Assert.Equal(header, byPatient[0]);
            Assert.StartsWith("\"Own, Pat\",", byPatient[1]);
            Assert.Contains(",\"Visit\",", byPatient[1]);
        }

        private static FullDemographicsDetails Demographics(string patientId, DateTime dateOfBirth)
        {
            // DateOfBirth and LastInteractionDate set to DateTime.MinValue are expected to print
            // as empty fields.
            return new FullDemographicsDetails
            {
                PatientID = patientId, LastName = "Doe", FirstName = "Jane", DateOfBirth = dateOfBirth, SetupDate = new DateTime(2022, 2, 3),
                City = "Leeds", DMEClinicianFirstName = "Ann", DMEClinicianLastName = "Lee", DMEClinicianTitle = "RN", Active = true,
                LastInteractionDate = DateTime.MinValue, LastInteractionType = InteractionTypes.PhoneIn
            };
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void DemographicsCsv_HeadersSeparatorQuotingAndNHSNumber(bool nhs)
        {
            EncoreIdentity identity = SignInToNewCompany();
            UseNHSNumber(identity, nhs);
            // The patient id is ten digits. With the NHS setting on, it is expected back grouped
            // 3-3-4 with spaces.
            Row(Db.FullDemographicsRows, identity.CompanyId, Demographics("9434765919", DateTime.MinValue));

            string[] lines = WithSemicolonCulture(() => BusinessReportFacade.Factory().GetFullDemographicsDetails("v9", identity, false));

            Assert.Equal(3, lines.Length);
            // The first line is a title line. The version string passed in, "v9", follows the
            // printed-by label.
            Assert.StartsWith(R("DemoReportCol_DemographicsReport") + ";;" + R("DemoReportCol_Obtedex") + ";;" + R("DemoReportCol_Printedby") + ";v9;;", lines[0]);
            string[] headings = lines[1].Split(';');
            Assert.Equal(R(nhs ? "DemoReportCol_NHSNumber" : "DemoReportCol_PatientID"), headings[3]);
            // The heading line and the data line both have 38 fields, so columns line up by index.
            Assert.Equal(38, headings.Length);
            string[] fields = lines[2].Split(';');
            Assert.Equal(38, fields.Length);
            // The leading fields are last name, first name, the empty date of birth, the patient
            // id, an empty field, then the setup date in month/day/year form.
            Assert.Equal(new[] { "\"Doe\"", "\"Jane\"", "\"\"", nhs ? "\"943 476 5919\"" : "\"9434765919\"", "\"\"", "\"02/03/2022\"" }, fields.Take(6));
            Assert.Equal("\"Leeds\"", fields[8]);
            // The DME clinician prints as last name, then first name, without the title.
            Assert.Equal("\"Lee, Ann\"", fields[24]);
            // Active prints as the resource label, the MinValue interaction date as empty, and the
            // interaction type by its enum name.
            Assert.Equal("\"" + R("DemoReportCol_Active") + "\"", fields[35]);
            Assert.Equal("\"\"", fields[36]);
            Assert.Equal("\"PhoneIn\"", fields[37]);
        }

        [Fact]
        public void DispensingCsv_EndDateInclusive_FiltersOfficesTypesAndCurrent_YesNo()
        {
            EncoreIdentity identity = SignInToNewCompany();
            DateTime start = new DateTime(2023, 1, 1), end = new DateTime(2023, 1, 31);
            // Builds a dispensing row for the current company. Only OnModem gets PatientonModem
            // set.
            Action<string, DateTime, int, int, bool> add = (name, rxDate, office, interaction, current) =>
                Db.DispensingRows.Add(new Database.DispensingRow
                {
                    CompanyId = identity.CompanyId, OfficeId = office, InteractionId = interaction, CurrentPrescription = current,
                    Details = new FullDispensingDetails { LastName = name, RxDate = rxDate, RxType = "MaskPrescription", PatientonModem = name == "OnModem", PatientStatus = true }
                });
            add("OnModem", end.AddHours(15), identity.OfficeId, 7, true);      // on the last day: in
            add("Start", start, identity.OfficeId, 10, true);                  // first day, therapy: in
            add("After", end.AddDays(1), identity.OfficeId, 7, true);          // day after: out
            add("OtherOffice", start.AddDays(3), identity.OfficeId + 1000, 7, true);
            add("Humidifier", start.AddDays(3), identity.OfficeId, 11, true);  // type not asked for
            add("Old", start.AddDays(3), identity.OfficeId, 7, false);         // not current

            // The office and equipment-type lists pick which rows qualify. Start and end are whole
            // days, and the end day is included.
            string[] lines = WithSemicolonCulture(() => BusinessReportFacade.Factory().GetDispensingReportDetails("v9", start, end,
                new List<int> { identity.OfficeId }, new List<EquipmentType> { EquipmentType.Mask, EquipmentType.Therapy }, true, false, identity));

            Assert.StartsWith(R("DispReportCol_DispensingReport") + ";;", lines[0]);
            Assert.Equal(R("DispReportCol_PatientID"), lines[1].Split(';')[3]);
            // Only OnModem (15:00 on the last day) and Start (the first day) remain. The row from
            // the day after the end, the other office, the type not asked for and the non-current
            // prescription are dropped.
            Assert.Equal(new[] { "\"OnModem\"", "\"Start\"" }, lines.Skip(2).Select(l => l.Split(';')[0]));
            // Field 17 prints the on-modem flag as the Yes or No resource string. Field 12
            // translates RxType through the resources, and field 13 prints RxDate without its
            // time.
            Assert.Equal("\"" + R("Yes") + "\"", lines[2].Split(';')[17]);
            Assert.Equal("\"" + R("No") + "\"", lines[3].Split(';')[17]);
            Assert.Equal("\"" + R("MaskPrescription") + "\"", lines[2].Split(';')[12]);
            Assert.Equal("\"01/31/2023\"", lines[2].Split(';')[13]);
        }

        [Fact]
        public void CompanyUserCsv_RowsOfTheCompany_NeverLoggedInIsEmpty()
        {
            EncoreIdentity other = SignInToNewCompany();
            EncoreIdentity identity = SignInToNewCompany();
            string bob = Unique("bob");
            // This user has no office and no recorded login. InsertUser returns the id used for
            // the patient assignments below.
            int bobId = Db.InsertUser(new UserRow { UserName = bob, CompanyId = identity.CompanyId, FirstName = "Bob", Locked = true });
            PatientDataAccess patients = new PatientDataAccess();
            patients.AssignPatientToUser(NewPatientRow(identity.CompanyId, identity.OfficeId, "Doe").PatientID, bobId);
            patients.AssignPatientToUser(NewPatientRow(identity.CompanyId, identity.OfficeId, "Roe").PatientID, bobId);
            Db.InsertUser(new UserRow { UserName = Unique("eve"), CompanyId = other.CompanyId });
            string officeName = Db.Offices.Single(o => o.Id == identity.OfficeId).Name;

            string[] lines = WithSemicolonCulture(() => BusinessReportFacade.Factory().GetCompanyUserReportDetails("v9", identity));

            // The lines are the title, the headings and one line per user of the current company.
            // The other company's user does not appear.
            Assert.Equal(4, lines.Length);
            Assert.StartsWith(R("CompanyUserReportCol_CompanyUserReport") + ";;", lines[0]);
            Assert.StartsWith(R("CompanyUserReportCol_UserName") + ";" + R("CompanyUserReportCol_FirstName") + ";", lines[1]);
            // The count field reads 2 from the two assignments above. The office and login fields
            // are empty, the locked user shows False where the signed-in user shows True, and each
            // line ends with a trailing separator.
            Assert.Equal("\"" + bob + "\";\"Bob\";\"\";\"\";\"Active\";\"False\";\"\";\"\";\"2\";\"\";\"\";", lines[2]);
            Assert.Equal("\"" + identity.Name + "\";\"F\";\"L\";\"" + officeName + "\";\"Active\";\"True\";\"\";\"\";\"0\";\"\";\"\";", lines[3]);
        }

        [Fact]
        public void MedicareCsv_NHSNumberFormattedAndPercentRounded()
        {
            EncoreIdentity identity = SignInToNewCompany();
            // The stored id has hyphens, and with NHS on it is expected back with spaces.
            UseNHSNumber(identity, true);
            Row(Db.CrossPatientMedicareRows, identity.CompanyId, new CrossPatientMedicareDetails { PatientID = "943-476-5919", LastName = "Doe", Active = false, Best30DaysCompliancePercentage = 71.26, Best30DaysStart = new DateTime(2023, 4, 5) });

            string[] lines = WithSemicolonCulture(() => BusinessReportFacade.Factory().GetCrossPatientMedicareDetails("v9", identity));

            Assert.StartsWith(R("MedicareReportCol_MedicareReport") + ";;", lines[0]);
            Assert.Equal(R("DemoReportCol_NHSNumber"), lines[1].Split(';')[3]);
            string[] fields = lines[2].Split(';');
            // The line has 27 fields. 71.26 percent is expected rounded to one decimal, 71.3, and
            // an inactive row prints the Inactive label.
            Assert.Equal(27, fields.Length);
            Assert.Equal("\"943 476 5919\"", fields[3]);
            Assert.Equal("\"" + R("DemoReportCol_Inactive") + "\"", fields[20]);
            Assert.Equal("\"04/05/2023\"", fields[23]);
            Assert.Equal("\"\"", fields[24]);
            Assert.Equal("\"71.3\"", fields[26]);
        }

        [Fact]
        public void VIC90Csv_NinetyDayFiguresOnlyForNinetyDaySpans_RowsSinceTheYears()
        {
            EncoreIdentity identity = SignInToNewCompany();
            // Every row shares the same figures except name, span and date, so differences in
            // output come only from TotalNumberOfDays and the interaction date.
            Func<string, int, DateTime, CrossPatientVIC90Details> row = (name, days, date) => new CrossPatientVIC90Details
            {
                PatientLastName = name, InteractionDate = date, VIC90Code = "123456789012345", TotalNumberOfDays = days,
                CompliantDaysIn90DayPeriod = 63, DaysWithUsageIn90DayPeriod = 80, Best30StartDate = new DateTime(2023, 2, 1),
                CompliantDaysIn30DayPeriod = 25, AverageTherapyHoursPerDayOverLast30 = 5.46, AverageTherapyHoursPerDayOverLast90 = null
            };
            Row(Db.CrossPatientVIC90Rows, identity.CompanyId, row("Ninety", 90, DateTime.UtcNow.AddDays(-10)));
            Row(Db.CrossPatientVIC90Rows, identity.CompanyId, row("Sixty", 60, DateTime.UtcNow.AddDays(-20)));
            // One year and a day ago, just outside the window that the argument 1 sets, so this
            // row is expected to be dropped.
            Row(Db.CrossPatientVIC90Rows, identity.CompanyId, row("TooOld", 90, DateTime.UtcNow.AddYears(-1).AddDays(-1)));

            string[] lines = WithSemicolonCulture(() => BusinessReportFacade.Factory().GetCrossPatientVIC90DataStream("v9", 1));

            Assert.StartsWith(R("VIC90BusinessReportCol_VIC90ReportName") + ";;", lines[0]);
            Assert.StartsWith(R("VIC90BusinessReportCol_LastName") + ";", lines[1]);
            Assert.Equal(4, lines.Length);
            string na = "\"" + R("NA") + "\"";
            string[] ninety = lines[2].Split(';');
            string[] sixty = lines[3].Split(';');
            Assert.Equal("\"Ninety\"", ninety[0]);
            // The 15-digit code is grouped 3, 4, 4, 4 with dots.
            Assert.Equal("\"123.4567.8901.2345\"", ninety[10]);
            // From field 14 on: 63 compliant days, 70 as 63 of 90 days in percent, 80 days with
            // usage, the best-30 start, 25, 5.46 rounded to 5.5, and NA for the null 90-day
            // average.
            Assert.Equal(new[] { "\"63\"", "\"70\"", "\"80\"", "\"02/01/2023\"", "\"25\"", "\"5.5\"", na }, ninety.Skip(14));
            Assert.Equal("\"Sixty\"", sixty[0]);
            // With a 60-day span, the 90-day and best-30 figures are NA, but the 30-day average
            // still prints.
            Assert.Equal(new[] { na, na, na, na, na, "\"5.5\"", na }, sixty.Skip(14));
        }

        [Fact]
        public void CNAMBillingCsv_HeaderRowsQuotesDoubledYesNoAndEmptyUnsetDates()
        {
            EncoreIdentity other = SignInToNewCompany();
            EncoreIdentity identity = SignInToNewCompany();
            Row(Db.CNAMBillingRows, identity.CompanyId, new CNAMBillingReportData { CompanyName = "Co", PatientLastName = "Doe", PatientFirstName = "Jo \"JJ\"", PatientDateOfBirth = new DateTime(1960, 5, 6), SetupDate = DateTime.MinValue, TotalUsage = 120.5, DaysMeetingUsageThreshold = 25, Compliant = true, ModelNumber = "M1" });
            Row(Db.CNAMBillingRows, identity.CompanyId, new CNAMBillingReportData { PatientLastName = "Eve", Compliant = false });
            Row(Db.CNAMBillingRows, other.CompanyId, new CNAMBillingReportData { PatientLastName = "Other" });

            // The company id is passed explicitly here rather than taken from the principal.
            string[] lines = WithSemicolonCulture(() => BusinessTherapyReportFacade.Factory().GetCNAMBillingReport(identity.CompanyId));

            // There is no title line: the first line is the quoted headings, followed by one line
            // per row of the company.
            Assert.Equal(3, lines.Length);
            Assert.StartsWith("\"" + R("CNAMBillingCol_CompanyName") + "\";\"" + R("CNAMBillingCol_DeviceSerialNumber") + "\";", lines[0]);
            string[] doe = lines[1].Split(';');
            Assert.Equal(22, doe.Length);
            // Quotes in the first name are doubled inside the quoted field.
            Assert.Equal(new[] { "\"Doe\"", "\"Jo \"\"JJ\"\"\"", "\"05/06/1960\"" }, doe.Skip(4).Take(3));
            // A MinValue setup date prints as empty.
            Assert.Equal("\"\"", doe[12]);
            // These are TotalUsage, the days over the threshold, and Compliant as the Yes resource
            // string. A false Compliant prints No.
            Assert.Equal(new[] { "\"120.5\"", "\"25\"", "\"" + R("Yes") + "\"" }, doe.Skip(16).Take(3));
            Assert.Equal("\"M1\"", doe[20]);
            Assert.Equal("\"" + R("No") + "\"", lines[2].Split(';')[18]);
        }

        #endregion
    }
}
