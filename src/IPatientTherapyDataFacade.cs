using System;
using System.Collections.Generic;
using Encore.DataContainers;
using Encore.DataContainers.Entity;
using System.Runtime.InteropServices;

namespace Encore.BL
{
	/// <summary>
	/// Interface for IPatientTherapyDataFacade BL/Facade  
	/// </summary>
	[ComVisible(false)]
	public interface IPatientTherapyDataFacade
	{
		/// <summary>
		/// Excluded days are returned by GetInactiveDaysByPatient, and IncludeDay or IncludeDays
		/// restores them.
		/// </summary>
		void ExcludeDay(int patientId, DateTime date);

		void ExcludeDays(int patientId, IList<DateTime> dates);

		void IncludeDay(int patientId, DateTime date);

		void IncludeDays(int patientId, IList<DateTime> dates);

		IList<DateTime> GetInactiveDaysByPatient(int patientId);

		/// <summary>
		/// Returns date of first therapy data patient has uploaded
		/// </summary>
		DateTime? GetFirstComplianceDateByPatient(int patientID);

		/// <summary>
		/// Gets the compliance of the patient using the parameters below
		/// </summary>
		/// <param name="patientId"></param>
		/// <param name="userName"></param>
		/// <param name="retrieveByPatientOnly"></param>
		/// <returns></returns>
		PatientCompliance GetPatientCompliance(int patientId, string userName, bool? retrieveByPatientOnly);

		bool IsOximetryDataAvailable(int patientId);

		/// <summary>
		/// Returns the same therapy data in two forms, raw and threaded, through the two out lists.
		/// </summary>
		void GetAvailableTherapyData(int patientID, out IList<TherapyData> tdRaw, out IList<TherapyData> tdThreaded);

		/// <summary>
		/// gets all the therapy data available for a patient
		/// </summary>
		/// <param name="patientID">patient id</param>
		/// <returns></returns>
		IList<TherapyData> GetAvailableTherapyData(int patientID);

		/// <summary>
		/// gets a list of all compliance download dates for a patient
		/// </summary>
		/// <param name="patientId">patient id</param>
		IList<TherapyData> GetComplianceDownloads(int patientId);


		int GetUsageTime(int patientId);

		/// <summary>
		/// sleepZoneOffset and tzOffset shift how days are bounded when usage is totalled.
		/// </summary>
		int GetUsageTimeWithSleepZone(int patientId, int sleepZoneOffset, double tzOffset);

		DateTime? GetLastComplianceDate(int patientID);

		void InsertComplianceVICData(ComplianceVICInteractionData complianceVICdata);
		void InsertPhoneInData(PhoneInComplianceInteractionData picd, string userName);
		void InsertComplianceVICData(ComplianceVICInteractionData complianceVICdata, string userName);
		/// <summary>
		/// isValid reports whether the phone-in details passed validation. The overload without it
		/// gives no such result.
		/// </summary>
		void InsertPhoneInDataDetails(PhoneInComplianceInteractionData picd, int companyID, string userName, out bool isValid);
		void InsertPhoneInDataDetails(PhoneInComplianceInteractionData picd, int companyID, string userName);
		void InsertComplianceVICDetails(ComplianceVICInteractionData civd, int companyID, string userName);

		ComplianceVICInteractionData GetComplianceVICDataByPatient(int patientID);
		ComplianceVICInteractionData GetComplianceVICDataByInteraction(int interactionID);

		ComplianceVIC90InteractionData GetComplianceVIC90DataLatestByPatient(int patientID);
		ComplianceVIC90InteractionData GetComplianceVIC90DataByInteraction(int interactionID);
		IList<ComplianceVIC90InteractionData> GetComplianceVIC90DataCurrentAndPreviousByInteraction(int patientID, int interactionID);

		PhoneInComplianceInteractionData GetPhoneInData(int patientID);
		PhoneInComplianceInteractionData GetPhoneInDataByInteraction(int interactionID);

		void UpdateAllPatientSummarizedData(int patientId);

		bool IsPatientTherapyInteractionComplete(int interactionID);


		PatientCompliance GetPatientCompliance(int patientID);


		/// <summary>
		/// Returns the days a therapy patient has data for patient list maint tasks
		/// </summary>
		/// <param name="patientID"></param>
		/// <returns></returns>
		IList<DateTime> GetWaveFormDataDaysByPatient(int patientID);
	}
}
