// Stands in for the SQL Server data tier (Encore.DAL.SQLServer): the therapy, compliance and
// report tables of the in-memory database. Therapy downloads, sessions and report rows are what the
// product's other parts write; a test or the example fills them.
using System;
using System.Collections.Generic;
using Encore.DataContainers;
using Encore.DataContainers.People;

namespace Encore.DAL.SQLServer
{
    public partial class Database
    {
        /// <summary>Therapy days a patient has hidden from the console.</summary>
        public List<ExcludedDayRow> ExcludedDays = new List<ExcludedDayRow>();
        /// <summary>Therapy data downloads, one row per unit download of a patient.</summary>
        public List<TherapyDownloadRow> TherapyDownloads = new List<TherapyDownloadRow>();
        /// <summary>Therapy sessions of the patients, times in UTC.</summary>
        public List<TherapySessionRow> TherapySessions = new List<TherapySessionRow>();
        /// <summary>Summarised compliance, one row a patient, written by UpdateAllPatientSummarizedData.</summary>
        public List<PatientCompliance> PatientComplianceSummaries = new List<PatientCompliance>();
        public List<ComplianceRow<ComplianceVICInteractionData>> ComplianceVICs = new List<ComplianceRow<ComplianceVICInteractionData>>();
        public List<ComplianceRow<ComplianceVIC90InteractionData>> ComplianceVIC90s = new List<ComplianceRow<ComplianceVIC90InteractionData>>();
        public List<ComplianceRow<PhoneInComplianceInteractionData>> PhoneIns = new List<ComplianceRow<PhoneInComplianceInteractionData>>();

        /// <summary>Masks due for replacement (report rows).</summary>
        public List<ReportRow<MaskReplacementDetails>> MaskReplacementRows = new List<ReportRow<MaskReplacementDetails>>();
        public List<ReportRow<FullDemographicsDetails>> FullDemographicsRows = new List<ReportRow<FullDemographicsDetails>>();
        public List<ReportRow<CrossPatientMedicareDetails>> CrossPatientMedicareRows = new List<ReportRow<CrossPatientMedicareDetails>>();
        /// <summary>VIC90 report rows; filtered on Details.InteractionDate.</summary>
        public List<ReportRow<CrossPatientVIC90Details>> CrossPatientVIC90Rows = new List<ReportRow<CrossPatientVIC90Details>>();
        public List<ReportRow<CNAMBillingReportData>> CNAMBillingRows = new List<ReportRow<CNAMBillingReportData>>();
        /// <summary>Dispensing report rows; filtered on Details.RxDate, OfficeId, InteractionId and CurrentPrescription.</summary>
        public List<DispensingRow> DispensingRows = new List<DispensingRow>();

        public class ExcludedDayRow
        {
            public int PatientId;
            public DateTime Date;
        }

        /// <summary>A download; replace Data rather than changing it, so a rollback restores it.</summary>
        public class TherapyDownloadRow
        {
            public int PatientId;
            public TherapyData Data;
        }

        public class TherapySessionRow
        {
            public int PatientId;
            public DateTime Start;
            public DateTime End;
            public bool HasOximetry;
            public bool HasWaveform;
        }

        /// <summary>
        /// A compliance interaction: its data, who recorded it and whether its details are in.
        /// Replace Data rather than changing it, so a rollback restores it.
        /// </summary>
        public class ComplianceRow<T>
        {
            public int InteractionId;
            public int PatientId;
            public int CompanyId;
            public string UserName;
            public bool DetailsRecorded;
            public T Data;
        }

        /// <summary>A report row of a company.</summary>
        public class ReportRow<T>
        {
            public int CompanyId;
            public T Details;
        }

        public class DispensingRow
        {
            public int CompanyId;
            public int OfficeId;
            /// <summary>10 therapy, 7 mask, 11 humidifier, 14 accessory.</summary>
            public int InteractionId;
            public bool CurrentPrescription;
            public FullDispensingDetails Details;
        }
    }
}
