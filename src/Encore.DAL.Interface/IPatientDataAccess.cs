/*
 * Declares the storage layer for patients and what hangs off them. The groups are marked by the
 * interface's own section comments. Several writes come in a short form and a form with explicit
 * user name and company id. Many reads come per patient or per patient and interaction. Patients
 * can be looked up by id, GUID, UUID, government id or device serial number. Paged searches return
 * their totals through out or ref counters.
 */
using System;
using System.Collections.Generic;
using Encore.DataContainers;
using Encore.DataContainers.Communications;
using Encore.DataContainers.CustomQuestionnaire;
using Encore.DataContainers.People;
using Encore.DataContainers.Settings;

namespace Encore.DAL.Interface
{
    /// <summary>
    /// Stores and reads patients: their details, assignments, searches, interactions, contacts,
    /// notes, questionnaires, photo, trial and EDI status.
    /// </summary>
    public interface IPatientDataAccess
    {
        // Patients
        /// <summary>Stores the patient and its person, sets PatientID and AssociatedPerson.Id and returns the patient id.</summary>
        int InsertPatient(Patient patient);

        /// <summary>
        /// Overload with an explicit user name and company id, in the same pattern as the photo,
        /// interaction and contact overloads.
        /// </summary>
        int InsertPatient(Patient patient, string userName, int companyId);

        void UpdatePatient(Patient patient);

        void ActivatePatient(int patientId, bool active);

        Patient GetPatientDetail(int patientId, string userName);

        /// <summary>
        /// Same detail read, wrapped in an AccessLevelCarrier together with the user's access
        /// level.
        /// </summary>
        AccessLevelCarrier<Patient> GetPatientDetailWAccessLvl(int patientId, string userName);

        AccessLevelTypes GetUserAccessLevelByPatientID(string username, int patientId);

        PatientDemographics GetPatientDemographics(int patientId);

        /// <summary>
        /// Returns whether a match was found and hands the patient back through the out parameter.
        /// </summary>
        bool PatientExists(string govtID, string userName, out Patient patient);

        /// <summary>
        /// Returns only a bool, no patient data.
        /// </summary>
        bool GetPatientByGUID(Guid patientGUID);

        bool DoesPatientGuidExistByCompany(Guid patientGUID, int companyId);

        /// <summary>
        /// Id lookups: UUID string to id, GUID to id, and id back to GUID.
        /// </summary>
        int GetPatientIDByPatientUUID(string patientUUID);

        int GetPatientIDByGuid(Guid patientGuid);

        Guid GetPatientGUIDByID(int patientID);

        int GetPatientCompanyId(int patientId);

        int GetPatientStartOfDayHour(int patientId);

        /// <summary>
        /// Fills three values in one call through ref parameters: start-of-day hour, time-zone
        /// offset and clinician user name.
        /// </summary>
        void GetPatientDetailsForNotifications(int patientId, ref int startOfDayHour, ref double tzOffset, ref string clinicianUserName);

        ClinicalUser GetClinicianByPatientID(int patientID);

        Physician GetSleepDoctorByPatientId(int patientId);

        int GetPatientEDIStatus(Guid patientGUID);

        void UpdatePatientUsageScore(int patientId, int usageDays, float usagePercent);

        object GetPatientPhoto(int patientId);

        void SetPatientPhoto(int patientId, byte[] photo);

        /// <summary>
        /// Photo overload with explicit user name and company id.
        /// </summary>
        void SetPatientPhoto(int patientId, byte[] photo, string userName, int companyId);

        // Assignments and groups
        void AssignPatientToUser(int patientId, int userId);

        /// <summary>
        /// Overload that also takes the acting user's name.
        /// </summary>
        void AssignPatientToUser(int patientId, int userId, string userName);

        void UnassignAllUsersFromPatient(int patientId);

        /// <summary>
        /// Moves one patient from one user id to another.
        /// </summary>
        void TransferPatient(int patientId, int fromUid, int toUid);

        IList<PatientGroup> GetPatientGroups(int patientId, string userName);

        /// <summary>
        /// Takes the company, the patient and a list of group ids.
        /// </summary>
        void UpdatePatientGroupAssignment(int companyId, int patientId, IList<int> patientGroupIds);

        IList<GenericListItem> GetPatientsAssignedToSleepLab(int sleepLabId);

        IList<GenericListItem> GetPatientsAssignedToOffice(int officeId);

        IList<GenericListItem> GetPatientsAssignedToCompany();

        IList<GenericListItem> GetPatientsAssignedToPhysician(int physicianID);

        IList<GenericListItem> GetPatientsAssignedToInsuranceProvider(int insProvID);

        // Searches and lists
        IList<PatientUsage> GetPatientList(PatientSearchType searchType, FilterType filterType, string filterValue,
            int page, int resultsPerPage, string orderBy, string sortOrder, out int recordCount);

        /// <summary>
        /// Overload with calculatePageCount and ref pageCount and recordCount, so the caller can
        /// ask for the page count as well.
        /// </summary>
        IList<PatientUsage> GetPatientList(PatientSearchType searchType, FilterType filterType, string filterValue,
            int page, int resultsPerPage, string orderBy, string sortOrder, bool calculatePageCount, ref int pageCount, ref int recordCount);

        /// <summary>
        /// A plain list for one user name, without paging.
        /// </summary>
        List<GenericListItem> GetPatientList(string username);

        /// <summary>
        /// Internal and external searches share one signature. The total comes back through the ref
        /// results, and visibleColumns is passed along with the GridView.
        /// </summary>
        List<PatientSearchResults> SearchInternalPatients(PatientSearchType searchType, UserPersonProfile thisUser, int page, int pageSize,
            GridView gridView, int culture, bool calculatePageCount, ref int results, IList<string> visibleColumns);

        List<PatientSearchResults> SearchExternalPatients(PatientSearchType searchType, UserPersonProfile thisUser, int page, int pageSize,
            GridView gridView, int culture, bool calculatePageCount, ref int results, IList<string> visibleColumns);

        /// <summary>
        /// Physician and patient-group searches page the same way and return the page count through
        /// out.
        /// </summary>
        IList<PhysicianSearchResult> GetPatientPhysicianSearchResults(string filterValue, int page, int resultsPerPage,
            string orderBy, string sortOrder, out int pageCount);

        IList<PatientGroup> GetPatientGroupSearchResults(int companyId, string filterValue, int page, int resultsPerPage,
            string orderBy, string sortOrder, out int pageCount);

        /// <summary>
        /// Returns whether any patient matched and hands the matches back through the out list.
        /// </summary>
        bool GetPatientByDeviceSerialNumber(string deviceSerialNumber, string userName, out List<PatientInfo> patientInfo);

        // Interactions and contacts
        void AddInteraction(InteractionData interactionData);

        /// <summary>
        /// Interaction overload with explicit user name and company id.
        /// </summary>
        void AddInteraction(InteractionData interactionData, string userName, int companyId);

        int GetInteractionIdByGuid(Guid interactionGuid);

        IList<InteractionData> GetInteractionReportsByPatient(int patientID);

        PatientActiveData GetPatientActivationInteraction(int interactionID);

        PatientInactiveData GetPatientDeActivationInteraction(int interactionID);

        /// <summary>
        /// AddContact reports a bool, while the AddPatientContact overloads return nothing and
        /// differ only in the scope given: none, a company id, or a user name and company id.
        /// </summary>
        bool AddContact(ContactData contact);

        void AddPatientContact(ContactData patientContact);

        void AddPatientContact(ContactData patientContact, int companyId);

        void AddPatientContact(ContactData patientContact, string userName, int companyId);

        IList<ContactData> GetContactsByPatient(int patientId);

        /// <summary>
        /// The same read narrowed to one interaction.
        /// </summary>
        IList<ContactData> GetContactsByPatient(int patientId, int interactionId);

        // Notes
        void AddNote(Note note);

        /// <summary>
        /// Notes are only added and read per patient.
        /// </summary>
        IList<Note> GetNotes(int patientId);

        // Questionnaires
        void AddFOSQ(FOSQData fosq);

        /// <summary>
        /// Each questionnaire kind has its own add member, and each below is read per patient or
        /// per patient and interaction.
        /// </summary>
        void AddShortFOSQ(ShortFOSQData shortfosq);

        void AddESS(ESSData essData);

        void AddFollowUp(FollowUpFormData fufData);

        IList<FOSQData> GetFOSQuestionnaires(int patientID);

        IList<FOSQData> GetFOSQuestionnaires(int patientID, int interactionID);

        IList<ShortFOSQData> GetShortFOSQuestionnaires(int patientID);

        IList<ShortFOSQData> GetShortFOSQuestionnaires(int patientID, int interactionID);

        IList<ESSData> GetESSQuestionnaires(int patientID);

        IList<ESSData> GetESSQuestionnaires(int patientID, int interactionID);

        IList<FollowUpFormData> GetFollowUpQuestionnaires(int patientID);

        IList<FollowUpFormData> GetFollowUpQuestionnaires(int patientID, int interactionID);

        IList<CustomQuestionnaireInteractionData> GetCustomQuestionnaires(int patientID);

        IList<CustomQuestionnaireInteractionData> GetCustomQuestionnaires(int patientID, int interactionID);

        /// <summary>
        /// Returns the questions, and the template's name and version through the out parameters.
        /// </summary>
        List<CustomQuestion> GetQuestionnaireQuestionsAndTemplateInfo(int questionnaireTemplateID, out string templateName, out int templateVersion);

        /// <summary>
        /// The start time is passed in UTC, and the result is a CustomQuestionnaireSaveStatus
        /// instead of an exception-only outcome.
        /// </summary>
        CustomQuestionnaireSaveStatus SaveQuestionnaireResponses(int questionnaireTemplateID, int patientID, IList<CustomQuestion> questions, DateTime utcQuestionnaireStartDateTime);

        /// <summary>
        /// Both the questions and the interaction details come back through out parameters.
        /// </summary>
        void GetQuestionnaireResponsesByInteraction(int interactionID, out List<CustomQuestion> questions, out CustomQuestionnaireInteractionData questionnaireInteractionInfo);

        // Devices and trials
        string GetLastDeviceSNByPatient(int patientID);

        /// <summary>
        /// A second serial number read, separate from GetLastDeviceSNByPatient.
        /// </summary>
        string GetLastTherapyDownloadDeviceSerialNumber(int patientID);

        bool CandidateForBiLevelTrial(int patientID);

        /// <summary>
        /// Three outputs in one call: candidacy, trial end date, and an active flag that is
        /// nullable, so it can be null instead of true or false.
        /// </summary>
        void GetPatientBiLevelTrialStatuses(int patientID, out bool candidate, out DateTime biLevelTrialEndDate, out bool? active);

        /// <summary>
        /// Sets the trial active flag for one patient and also takes the company id.
        /// </summary>
        void SetPatientsBiLevelTrialActiveStatus(int patientID, bool active, int companyID);
    }
}
