using System;
using System.Collections.Generic;
using Encore.DataContainers;

namespace Encore.DAL.Interface
{
    /// <summary>
    /// Data access for a patient's therapy data, compliance and compliance interactions.
    /// </summary>
    public interface IPatientTherapyDataDataAccess
    {
        /// <summary>Hides a therapy day of the patient.</summary>
        void ExcludeDay(int patientId, DateTime date);

        /// <summary>Shows a hidden therapy day of the patient again.</summary>
        void IncludeDay(int patientId, DateTime date);

        /// <summary>The patient's hidden therapy days.</summary>
        IList<DateTime> GetInactiveDaysByPatient(int patientId);

        DateTime? GetFirstComplianceDateByPatient(int patientID);

        bool IsOximetryDataAvailable(int patientId);

        /// <summary>The summarised compliance last stored for the patient, or null.</summary>
        PatientCompliance GetPatientCompliance(int patientId);

        /// <summary>The patient's therapy downloads, ordered by unit model and session time.</summary>
        IList<TherapyData> GetAvailableTherapyData(int patientID);

        TimeSpan GetUsageTime(int patientId);

        TimeSpan GetUsageTimeWithSleepZone(int patientId, int sleepZoneOffset, double tzOffset);

        /// <summary>Start of the patient's latest therapy session, in UTC, or null.</summary>
        DateTime? GetLastComplianceDate(int patientID);

        void InsertPhoneInData(PhoneInComplianceInteractionData picd);

        void InsertPhoneInData(PhoneInComplianceInteractionData picd, string userName);

        void InsertComplianceVICData(ComplianceVICInteractionData complianceVICdata);

        void InsertComplianceVICData(ComplianceVICInteractionData complianceVICdata, string userName);

        void InsertComplianceVIC90Data(ComplianceVIC90InteractionData complianceVIC90data, string userName);

        void InsertPhoneInDataDetails(PhoneInComplianceInteractionData picd, int companyID, string userName);

        void InsertComplianceVICDetails(ComplianceVICInteractionData civd, int companyID, string userName);

        ComplianceVICInteractionData GetComplianceVICDataByPatient(int patientID);

        ComplianceVICInteractionData GetComplianceVICDataByInteraction(int interactionID);

        ComplianceVIC90InteractionData GetComplianceVIC90DataLatestByPatient(int patientID);

        ComplianceVIC90InteractionData GetComplianceVIC90DataByInteraction(int interactionID);

        /// <summary>The VIC90 data of the interaction followed by the patient's one before it.</summary>
        IList<ComplianceVIC90InteractionData> GetComplianceVIC90DataCurrentAndPreviousByInteraction(int patientID, int interactionID);

        PhoneInComplianceInteractionData GetPhoneInData(int patientID);

        PhoneInComplianceInteractionData GetPhoneInDataByInteraction(int interactionID);

        /// <summary>Recomputes and stores the patient's summarised compliance.</summary>
        void UpdateAllPatientSummarizedData(int patientId);

        /// <summary>True once the details of the compliance interaction are recorded.</summary>
        bool IsPatientTherapyInteractionComplete(int interactionID);

        IList<DateTime> GetWaveFormDataDaysByPatient(int patientID);
    }
}
