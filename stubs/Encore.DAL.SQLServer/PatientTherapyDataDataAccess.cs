// Stands in for the SQL Server data tier (Encore.DAL.SQLServer): a patient's therapy days, therapy
// downloads and sessions, summarised compliance and VIC, VIC90 and phone-in compliance
// interactions, working on the in-memory database.
using System;
using System.Collections.Generic;
using System.Linq;
using Encore.DAL.Interface;
using Encore.DataContainers;

namespace Encore.DAL.SQLServer
{
    /// <summary>
    /// The patient therapy data access. Reads hand out copies, so a caller's changes never reach
    /// the tables.
    /// </summary>
    public class PatientTherapyDataDataAccess : IPatientTherapyDataDataAccess
    {
        /// <summary>Hours of use a day needs to count as compliant.</summary>
        private const double CompliantHours = 4.0;

        private static Database Db
        {
            get { return Database.Current; }
        }

        #region Therapy days

        public void ExcludeDay(int patientId, DateTime date)
        {
            if (!Db.ExcludedDays.Any(r => r.PatientId == patientId && r.Date == date.Date))
            {
                Db.ExcludedDays.Add(new Database.ExcludedDayRow { PatientId = patientId, Date = date.Date });
            }
        }

        public void IncludeDay(int patientId, DateTime date)
        {
            Db.ExcludedDays.RemoveAll(r => r.PatientId == patientId && r.Date == date.Date);
        }

        public IList<DateTime> GetInactiveDaysByPatient(int patientId)
        {
            return Db.ExcludedDays.Where(r => r.PatientId == patientId).Select(r => r.Date).OrderBy(d => d).ToList();
        }

        public IList<DateTime> GetWaveFormDataDaysByPatient(int patientID)
        {
            return Sessions(patientID).Where(s => s.HasWaveform).Select(s => s.Start.Date).Distinct().OrderBy(d => d).ToList();
        }

        #endregion

        #region Therapy data and usage

        public IList<TherapyData> GetAvailableTherapyData(int patientID)
        {
            return Db.TherapyDownloads
                .Where(r => r.PatientId == patientID)
                .Select(r => r.Data)
                .OrderBy(d => d.UnitModel, StringComparer.Ordinal)
                .ThenBy(d => d.LastSessionTime)
                .Select(d => (TherapyData)d.Clone())
                .ToList();
        }

        /// <summary>From the start of the first session to the end of the last one; zero without sessions.</summary>
        public TimeSpan GetUsageTime(int patientId)
        {
            List<Database.TherapySessionRow> sessions = Sessions(patientId);
            if (sessions.Count == 0)
                return TimeSpan.Zero;
            return sessions.Max(s => s.End) - sessions.Min(s => s.Start);
        }

        /// <summary>
        /// Whole therapy days from the first to the last session: each start is moved by tzOffset
        /// hours into the patient's time and back by sleepZoneOffset hours to the start of the
        /// therapy day; zero without sessions.
        /// </summary>
        public TimeSpan GetUsageTimeWithSleepZone(int patientId, int sleepZoneOffset, double tzOffset)
        {
            List<DateTime> days = Sessions(patientId)
                .Select(s => s.Start.AddHours(tzOffset).AddHours(-sleepZoneOffset).Date)
                .ToList();
            if (days.Count == 0)
                return TimeSpan.Zero;
            return days.Max() - days.Min() + TimeSpan.FromDays(1);
        }

        public DateTime? GetFirstComplianceDateByPatient(int patientID)
        {
            List<Database.TherapySessionRow> sessions = Sessions(patientID);
            return sessions.Count == 0 ? (DateTime?)null : sessions.Min(s => s.Start);
        }

        public DateTime? GetLastComplianceDate(int patientID)
        {
            List<Database.TherapySessionRow> sessions = Sessions(patientID);
            return sessions.Count == 0 ? (DateTime?)null : sessions.Max(s => s.Start);
        }

        public bool IsOximetryDataAvailable(int patientId)
        {
            return Sessions(patientId).Any(s => s.HasOximetry);
        }

        public PatientCompliance GetPatientCompliance(int patientId)
        {
            return Database.Copy(Db.PatientComplianceSummaries.FirstOrDefault(c => c.PatientID == patientId));
        }

        /// <summary>
        /// Summarises the patient's sessions on the days not excluded (a day is the session
        /// start's UTC date) and stores the result in place of the previous summary.
        /// </summary>
        public void UpdateAllPatientSummarizedData(int patientId)
        {
            List<DateTime> excluded = Db.ExcludedDays.Where(r => r.PatientId == patientId).Select(r => r.Date).ToList();
            List<Database.TherapySessionRow> sessions = Sessions(patientId).Where(s => !excluded.Contains(s.Start.Date)).ToList();
            List<double> hoursPerDay = sessions.GroupBy(s => s.Start.Date).Select(g => g.Sum(s => (s.End - s.Start).TotalHours)).ToList();

            PatientCompliance summary = new PatientCompliance
            {
                PatientID = patientId,
                FirstComplianceDate = sessions.Count == 0 ? (DateTime?)null : sessions.Min(s => s.Start),
                LastComplianceDate = sessions.Count == 0 ? (DateTime?)null : sessions.Max(s => s.Start),
                DaysWithUsage = hoursPerDay.Count(h => h > 0),
                CompliantDays = hoursPerDay.Count(h => h >= CompliantHours),
                TotalUsageHours = hoursPerDay.Sum()
            };

            Db.PatientComplianceSummaries.RemoveAll(c => c.PatientID == patientId);
            Db.PatientComplianceSummaries.Add(summary);
        }

        private static List<Database.TherapySessionRow> Sessions(int patientId)
        {
            return Db.TherapySessions.Where(s => s.PatientId == patientId).ToList();
        }

        #endregion

        #region Compliance interactions

        public void InsertPhoneInData(PhoneInComplianceInteractionData picd)
        {
            InsertPhoneInData(picd, null);
        }

        /// <summary>Records a phone-in interaction; an InteractionID of 0 gets a new interaction, its id set on picd.</summary>
        public void InsertPhoneInData(PhoneInComplianceInteractionData picd, string userName)
        {
            picd.InteractionID = NewInteraction(picd.InteractionID, InteractionTypes.PhoneIn, picd.PatientID, picd.InteractionDate, userName, 0);
            Store(Db.PhoneIns, picd, picd.InteractionID, picd.PatientID, 0, userName, false);
        }

        public void InsertComplianceVICData(ComplianceVICInteractionData complianceVICdata)
        {
            InsertComplianceVICData(complianceVICdata, null);
        }

        /// <summary>Records a VIC interaction; an InteractionID of 0 gets a new interaction, its id set on the data.</summary>
        public void InsertComplianceVICData(ComplianceVICInteractionData complianceVICdata, string userName)
        {
            complianceVICdata.InteractionID = NewInteraction(complianceVICdata.InteractionID, InteractionTypes.VIC, complianceVICdata.PatientID, complianceVICdata.InteractionDate, userName, 0);
            Store(Db.ComplianceVICs, complianceVICdata, complianceVICdata.InteractionID, complianceVICdata.PatientID, 0, userName, false);
        }

        /// <summary>Records a VIC90 interaction, which is complete as recorded.</summary>
        public void InsertComplianceVIC90Data(ComplianceVIC90InteractionData complianceVIC90data, string userName)
        {
            complianceVIC90data.InteractionID = NewInteraction(complianceVIC90data.InteractionID, InteractionTypes.VIC90, complianceVIC90data.PatientID, complianceVIC90data.InteractionDate, userName, 0);
            Store(Db.ComplianceVIC90s, complianceVIC90data, complianceVIC90data.InteractionID, complianceVIC90data.PatientID, 0, userName, true);
        }

        /// <summary>Stores the details of a phone-in interaction (in place of its data) and marks it complete.</summary>
        public void InsertPhoneInDataDetails(PhoneInComplianceInteractionData picd, int companyID, string userName)
        {
            picd.InteractionID = NewInteraction(picd.InteractionID, InteractionTypes.PhoneIn, picd.PatientID, picd.InteractionDate, userName, companyID);
            Store(Db.PhoneIns, picd, picd.InteractionID, picd.PatientID, companyID, userName, true);
        }

        /// <summary>Stores the details of a VIC interaction (in place of its data) and marks it complete.</summary>
        public void InsertComplianceVICDetails(ComplianceVICInteractionData civd, int companyID, string userName)
        {
            civd.InteractionID = NewInteraction(civd.InteractionID, InteractionTypes.VIC, civd.PatientID, civd.InteractionDate, userName, companyID);
            Store(Db.ComplianceVICs, civd, civd.InteractionID, civd.PatientID, companyID, userName, true);
        }

        public ComplianceVICInteractionData GetComplianceVICDataByPatient(int patientID)
        {
            return Latest(Db.ComplianceVICs, patientID, r => r.Data.InteractionDate);
        }

        public ComplianceVICInteractionData GetComplianceVICDataByInteraction(int interactionID)
        {
            return ByInteraction(Db.ComplianceVICs, interactionID);
        }

        public ComplianceVIC90InteractionData GetComplianceVIC90DataLatestByPatient(int patientID)
        {
            return Latest(Db.ComplianceVIC90s, patientID, r => r.Data.InteractionDate);
        }

        public ComplianceVIC90InteractionData GetComplianceVIC90DataByInteraction(int interactionID)
        {
            return ByInteraction(Db.ComplianceVIC90s, interactionID);
        }

        /// <summary>
        /// The patient's VIC90 data of the interaction, then the one recorded just before it (by
        /// interaction date, then id) when there is one; empty when the interaction is not the patient's.
        /// </summary>
        public IList<ComplianceVIC90InteractionData> GetComplianceVIC90DataCurrentAndPreviousByInteraction(int patientID, int interactionID)
        {
            List<Database.ComplianceRow<ComplianceVIC90InteractionData>> rows = Db.ComplianceVIC90s
                .Where(r => r.PatientId == patientID)
                .OrderBy(r => r.Data.InteractionDate).ThenBy(r => r.InteractionId)
                .ToList();
            List<ComplianceVIC90InteractionData> result = new List<ComplianceVIC90InteractionData>();
            int index = rows.FindIndex(r => r.InteractionId == interactionID);
            if (index >= 0)
            {
                result.Add(Database.Copy(rows[index].Data));
                if (index > 0)
                    result.Add(Database.Copy(rows[index - 1].Data));
            }
            return result;
        }

        public PhoneInComplianceInteractionData GetPhoneInData(int patientID)
        {
            return Latest(Db.PhoneIns, patientID, r => r.Data.InteractionDate);
        }

        public PhoneInComplianceInteractionData GetPhoneInDataByInteraction(int interactionID)
        {
            return ByInteraction(Db.PhoneIns, interactionID);
        }

        /// <summary>True once the details of the VIC or phone-in interaction are in, or for a recorded VIC90.</summary>
        public bool IsPatientTherapyInteractionComplete(int interactionID)
        {
            return Db.ComplianceVICs.Any(r => r.InteractionId == interactionID && r.DetailsRecorded)
                || Db.PhoneIns.Any(r => r.InteractionId == interactionID && r.DetailsRecorded)
                || Db.ComplianceVIC90s.Any(r => r.InteractionId == interactionID && r.DetailsRecorded);
        }

        /// <summary>
        /// The given interaction id; for 0, a new interaction of the patient recorded by the user
        /// (in the patients' Interactions table) and its id. Its company is the one given, else the patient's.
        /// </summary>
        private static int NewInteraction(int interactionId, InteractionTypes type, int patientId, DateTime date, string userName, int companyId)
        {
            if (interactionId != 0)
                return interactionId;

            UserRow user = UserDataAccess.UserByName(userName);
            InteractionData interaction = new InteractionData
            {
                InteractionID = Db.NextIdentity("Interactions"),
                InteractionGUID = Guid.NewGuid(),
                InteractionType = type,
                PatientID = patientId,
                CreatedByPersonID = user == null ? 0 : user.Id,
                InteractionCompanyID = companyId != 0 ? companyId : PatientDataAccess.CompanyIdOfPatient(patientId),
                InteractionDate = date
            };
            Db.Interactions.Add(interaction);
            return interaction.InteractionID;
        }

        /// <summary>
        /// Stores a copy of the data: a new row for a new interaction, otherwise a new row in
        /// place of the interaction's row (its patient, company, user and completion kept unless given).
        /// </summary>
        private static void Store<T>(List<Database.ComplianceRow<T>> table, T data, int interactionId, int patientId, int companyId, string userName, bool details) where T : class
        {
            int index = table.FindIndex(r => r.InteractionId == interactionId);
            Database.ComplianceRow<T> old = index >= 0 ? table[index] : null;
            Database.ComplianceRow<T> row = new Database.ComplianceRow<T>
            {
                InteractionId = interactionId,
                PatientId = patientId != 0 || old == null ? patientId : old.PatientId,
                CompanyId = companyId != 0 || old == null ? companyId : old.CompanyId,
                UserName = userName ?? (old == null ? null : old.UserName),
                DetailsRecorded = details || (old != null && old.DetailsRecorded),
                Data = Database.Copy(data)
            };

            if (old == null)
                table.Add(row);
            else
                table[index] = row;
        }

        private static T ByInteraction<T>(List<Database.ComplianceRow<T>> table, int interactionId) where T : class
        {
            Database.ComplianceRow<T> row = table.FirstOrDefault(r => r.InteractionId == interactionId);
            return row == null ? null : Database.Copy(row.Data);
        }

        private static T Latest<T>(List<Database.ComplianceRow<T>> table, int patientId, Func<Database.ComplianceRow<T>, DateTime> date) where T : class
        {
            Database.ComplianceRow<T> row = table
                .Where(r => r.PatientId == patientId)
                .OrderByDescending(date).ThenByDescending(r => r.InteractionId)
                .FirstOrDefault();
            return row == null ? null : Database.Copy(row.Data);
        }

        #endregion
    }
}
