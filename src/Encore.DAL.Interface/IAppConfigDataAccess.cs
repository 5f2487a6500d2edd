/*
 * Declares the data tier for company configuration lists, entity settings, patient groups, backup
 * settings, import/export checks and the database version. Many members come in pairs: a short
 * form, and a form that also takes a user name and company id. The existence checks come both
 * unscoped and scoped to a company id. The Get*ByGuid members return nothing and fill the object
 * they are given.
 */
using System;
using System.Collections.Generic;
using Encore.DataContainers;
using Encore.DataContainers.BusinessUnits;
using Encore.DataContainers.Communications;
using Encore.DataContainers.Entity;
using Encore.DataContainers.Entity.EntitySettingDefinition;
using Encore.DataContainers.Insurance;
using Encore.DataContainers.People;

namespace Encore.DAL.Interface
{
    /// <summary>
    /// The data tier of the application's configuration: company lists (contact types and
    /// reasons, insurance providers, physicians, clinicians, sleep labs), entity settings,
    /// patient groups, backup settings, import/export checks and the database version.
    /// Where no company is given, the company of the thread principal applies.
    /// </summary>
    public interface IAppConfigDataAccess
    {
        int GetContactTypeByDescription(string contactTypeDescription);
        /// <summary>
        /// Overload with an explicit user and company that also returns the contact type's GUID
        /// through the out parameter.
        /// </summary>
        int GetContactTypeByDescription(string contactTypeDescription, string userName, int companyId, out Guid contactTypeGUID);
        /// <summary>
        /// Four add overloads: by description or by full ContactTypeData, each with or without an
        /// explicit user name and company id.
        /// </summary>
        int AddContactType(string contactTypeDescription);
        int AddContactType(string contactTypeDescription, string userName, int companyId);
        int AddContactType(ContactTypeData ct);
        int AddContactType(ContactTypeData ct, string userName, int companyId);
        ContactTypeData GetContactType(int contactId);
        ContactTypeData GetContactType(int contactId, string userName, int companyId);
        /// <summary>
        /// Update takes the whole ContactTypeData, while removal needs only the id.
        /// </summary>
        void SetContactType(ContactTypeData ct);
        void RemoveContactType(int contactId);

        /// <summary>
        /// Contact reasons follow the same set of overloads as contact types above.
        /// </summary>
        int GetContactReasonByDescription(string contactReasonDescription);
        int GetContactReasonByDescription(string contactReasonDescription, string userName, int companyId, out Guid contactReasonGUID);
        int AddContactReason(string contactReasonDescription);
        int AddContactReason(string contactReasonDescription, string userName, int companyId);
        int AddContactReason(ContactReasonData cr);
        int AddContactReason(ContactReasonData cr, string userName, int companyId);
        ContactReasonData GetContactReason(int reasonId);
        ContactReasonData GetContactReason(int reasonId, string userName, int companyId);
        void SetContactReason(ContactReasonData cr);
        void RemoveContactReason(int reasonId);

        /// <summary>
        /// Insurance providers have only the short forms: get, add, set and remove by id, with no
        /// user or company overloads.
        /// </summary>
        InsurancePlan GetInsuranceProvider(int providerId);
        int AddInsuranceProvider(InsurancePlan ip);
        void SetInsuranceProvider(InsurancePlan ip);
        void RemoveInsuranceProvider(int providerId);

        Physician GetPhysician(int physicianId);
        /// <summary>
        /// Unregistered physicians can be added and updated in full here. Registered ones only
        /// through their list information.
        /// </summary>
        int AddUnregisteredPhysician(Physician physician);
        void UpdateUnregisteredPhysician(Physician physician);
        /// <summary>Updates the list information (External ID, practice) of a registered physician; false when there is none.</summary>
        bool UpdateRegisteredPhysicianListInformation(Physician profile);
        void RemovePhysician(int physicianId);
        int GetPhysicianSpecialtyIdByDesc(string description);
        /// <summary>
        /// Moves the assignments of one physician to another, in the order from, then to. The
        /// sleep-lab transfer below takes its ids in the same order.
        /// </summary>
        void TransferPhysicianAssignments(int fromPhysicianId, int toPhysicianId);
        int AddUnregisteredClinician(ClinicalUser clinician);
        void UpdateUnregisteredClinician(ClinicalUser clinician);

        Office GetSleepLab(int sleepLabId);
        int AddSleepLab(Office sleepLab);
        void SetSleepLab(Office sleepLab);
        void RemoveSleepLab(int sleepLabId);
        void TransferSleepLabAssignments(int fromSleepLabId, int toSleepLabId);
        /// <summary>
        /// Takes and returns a SleepLabDependancies value, so the caller passes in the sleep lab
        /// whose counts it wants.
        /// </summary>
        SleepLabDependancies GetSleepLabDependencyCounts(SleepLabDependancies sleepLab);

        /// <summary>
        /// These three checks take only a GUID. The Company* checks below also take a company id.
        /// </summary>
        bool PersonExists(Guid personGuid);
        bool OfficeExists(Guid officeGuid);
        bool InsuranceProviderExists(Guid insuranceProviderGuid);
        bool CompanyPersonExists(int companyId, Guid personGuid);
        bool CompanyOfficeExists(int companyId, Guid officeGuid);
        bool CompanyInsuranceProviderExists(int companyId, Guid insuranceProviderGuid);
        bool CompanyReminderExists(int companyId, Guid reminderGuid);
        bool CompanyNoteExists(int companyId, Guid noteGuid);
        bool CompanyInteractionExists(int companyId, Guid interactionGuid);

        /// <summary>The Get*ByGuid methods fill the object passed in from the record of its GUID within the company.</summary>
        void GetClinicianByGuid(int companyId, ClinicalUser clinician);
        /// <summary>
        /// Same fill-in pattern as the clinician member above, for physicians, sleep labs,
        /// insurance providers and offices.
        /// </summary>
        void GetPhysicianByGuid(int companyId, Physician physician);
        void GetSleepLabByGuid(int companyId, Office sleepLab);
        void GetInsuranceProviderByGuid(int companyId, InsurancePlan insurancePlan);
        void GetOfficeByGuid(int companyId, Office office);

        void SetCompanyBackupSettings(BackupSettingsData backupSettings);

        /// <summary>True when the database is at the given version.</summary>
        bool GetDatabaseVersion(string version);
        /// <summary>
        /// Returns the version string itself. GetDatabaseVersion above only answers true or false
        /// for a given version.
        /// </summary>
        string GetCurrentDatabaseVersion();

        /// <summary>Whether a record of the list type has the External ID in the company of the named user.</summary>
        bool ExternalIDExists(string externalID, int listTypeID, string userName);
        /// <summary>
        /// Same check with the company given by id instead of being looked up from a user name.
        /// </summary>
        bool ExternalIDExists(string externalID, int listTypeID, int companyID);
        /// <summary>
        /// Returns the record's GUID and hands its integer id back through recordID.
        /// </summary>
        Guid GetListTypeGUIDByExternalID(int companyID, int listTypeID, string externalID, out int recordID);
        /// <summary>
        /// The values to store come as a dictionary keyed by string, for the record given by entity
        /// and recordID.
        /// </summary>
        void SetUserDefinedFieldValues(string userName, UserFieldDefinitionEntity entity, int recordID, IDictionary<string, object> keyguidValuePairs);

        /// <summary>
        /// Reads the given setting definitions for one entity up to a hierarchy level.
        /// getAntecedentValues is passed through to say whether values from higher levels are also
        /// wanted.
        /// </summary>
        EntitySettings GetEntitySettings(IEnumerable<SettingDefinition> settingDefinitionsToGet, EntityHierarchyLevel levelToGetSettingsUpTo, int entityIDToGetSettingsFor, bool getAntecedentValues);
        /// <summary>
        /// Takes the same kind of definitions, level and entity id as GetEntitySettings, to reset
        /// those settings.
        /// </summary>
        void ResetEntitySettings(IEnumerable<SettingDefinition> definitionsOfSettingsToReset, EntityHierarchyLevel levelOfEntityToResetSettingsFor, int entityIdToResetSettingsFor);
        void SaveEntitySettings(EntitySettings entitySettingsToSave);

        /// <summary>
        /// Add and update report a DBOperationStatus, while delete and get return nothing or the
        /// group.
        /// </summary>
        DBOperationStatus AddPatientGroup(int companyId, PatientGroup groupInfo);
        DBOperationStatus UpdatePatientGroup(PatientGroup groupInfo);
        void DeletePatientGroup(int companyId, int groupId);
        PatientGroup GetPatientGroup(int groupId);

        /// <summary>
        /// Takes only a company id, so it applies to every user password of that company.
        /// </summary>
        void ExpireAllUserPasswordsByCompany(int companyId);
    }
}
