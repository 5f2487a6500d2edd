using System;
using System.Collections.Generic;
using System.Linq;
using Encore.DataContainers;
using Encore.DataContainers.Entity;
using Encore.DataContainers.People;
using Encore.DataContainers.Communications;
using Encore.DataContainers.BusinessUnits;
using Encore.DataContainers.Insurance;
using Encore.DataContainers.Security;
using Encore.DAL.Interface;
using Encore.DI;
using Encore.Exception;
using Encore.Logger;
using Encore.Utilities;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using Infrastructure = Encore.BL.Infrastructure;
using Validation = Encore.BL.Validation;
using EntitySettingDefinition = Encore.DataContainers.Entity.EntitySettingDefinition;

namespace Encore.BL
{
    public class AppConfigFacade : IAppConfigFacade
    {
        private IAppConfigDataAccess iacda;

        private IListDataAccess _ilda;
        private Validation.Interface.IBackupSettingsDataValidator bsValidator;
        private Validation.Interface.IEntitySettingsValidator entitySettingsValidator;

        /// <summary>
        /// The constructor is private so that instances come only from Factory. The list data
        /// access and both validators are resolved from the DI container by name.
        /// </summary>
        private AppConfigFacade(IAppConfigDataAccess iacda)
        {
            this._ilda = (IListDataAccess)(DIContext.GetObject("ListDataAccess"));
            this.bsValidator =
                (Validation.Interface.IBackupSettingsDataValidator)
                (DIContext.GetObject("BackupSettingsDataValidator"));
            this.entitySettingsValidator =
                (Validation.Interface.IEntitySettingsValidator)DIContext.GetObject("EntitySettingsValidator");
            this.iacda = iacda;
        }

        /// <summary>
        /// Any failure while resolving the data access or building the facade is wrapped in a
        /// DataAccessException, with the original exception kept as the inner exception.
        /// </summary>
        public static AppConfigFacade Factory()
        {
            AppConfigFacade facade = null;

            try
            {
                // Create a new AppConfigFacade using a new instance of the IAppConfigDataAccess class
                IAppConfigDataAccess iacda = (IAppConfigDataAccess)(DIContext.GetObject("AppConfigDataAccess"));
                facade = new AppConfigFacade(iacda);
            }
            catch (System.Exception ex)
            {
                DataAccessException daex = new DataAccessException("AppConfigFacade::Factory could not connect to database", ex);
                throw daex;
            }
            return facade;
        }

        #region IAppConfigFacade Members

        #region Contact Type/Contact Reason
        #region ContactType
        public int GetContactTypeByDescription(string contactTypeDescription)
        {
            //get the id for the specified description from the database
            return this.iacda.GetContactTypeByDescription(contactTypeDescription);
        }

        public int GetContactTypeByDescription(string contactTypeDescription, string userName, int companyId, out Guid contactTypeGUID)
        {
            //get the id for the specified description from the database
            return this.iacda.GetContactTypeByDescription(contactTypeDescription, userName, companyId, out contactTypeGUID);
        }

        public int AddContactType(string contactTypeDescription)
        {
            return this.iacda.AddContactType(contactTypeDescription);
        }

        public int AddContactType(string contactTypeDescription, string userName, int companyId)
        {
            return this.iacda.AddContactType(contactTypeDescription, userName, companyId);
        }
        #endregion ContactType

        #region ContactReason
        public int GetContactReasonByDescription(string contactReasonDescription)
        {
            //get the id for the specified description from the database
            return this.iacda.GetContactReasonByDescription(contactReasonDescription);
        }

        public int GetContactReasonByDescription(string contactReasonDescription, string userName, int companyId, out Guid contactReasonGUID)
        {
            //get the id for the specified description from the database
            return this.iacda.GetContactReasonByDescription(contactReasonDescription, userName, companyId, out contactReasonGUID);
        }

        public int AddContactReason(string contactReasonDescription)
        {
            return this.iacda.AddContactReason(contactReasonDescription);
        }

        public int AddContactReason(string contactReasonDescription, string userName, int companyId)
        {
            return this.iacda.AddContactReason(contactReasonDescription, userName, companyId);
        }

        #endregion ContactReason
        #endregion Contact Type/Contact Reason

        
        #region Contact Type/Contact Reason new methods

        public ContactTypeData GetContactType(int contactId)
        {
            return this.iacda.GetContactType(contactId);
        }

        public ContactTypeData GetContactType(int contactId, string username, int companyID)
        {
            return this.iacda.GetContactType(contactId, username, companyID);
        }

        public int AddContactType(ContactTypeData ct)
        {
            // A return of 0 means nothing was saved because the External ID already exists for
            // contact types. Otherwise the value returned is the data layer's result.
            int retVal = 0;

            int listTypeID = Convert.ToInt32(ListTypes.ContactType);
            //Check to see if the External ID already exists. If exists, don't save it.
            if (!ExternalIDExists(ct.ExternalId, listTypeID))
            {
                retVal = this.iacda.AddContactType(ct);
            }
            return retVal;
        }

        public int AddContactType(ContactTypeData ct, string username, int companyID)
        {
            // A return of 0 means the External ID already exists within the given company, so
            // nothing was saved.
            int retVal = 0;

            int listTypeID = Convert.ToInt32(ListTypes.ContactType);
            //Check to see if the External ID already exists. If exists, don't save it.
            if (!ExternalIDExists(ct.ExternalId, listTypeID, companyID))
            {
                retVal = this.iacda.AddContactType(ct, username, companyID);
            }
            return retVal;
        }

        public void RemoveContactType(int contactID)
        {
            this.iacda.RemoveContactType(contactID);
        }

        public void SetContactType(ContactTypeData ct)
        {
            this.iacda.SetContactType(ct);
        }

        public ContactReasonData GetContactReason(int reasonId)
        {
            return this.iacda.GetContactReason(reasonId);
        }

        public ContactReasonData GetContactReason(int reasonId, string username, int companyID)
        {
            return this.iacda.GetContactReason(reasonId, username, companyID);
        }

        public int AddContactReason(ContactReasonData cr)
        {
            // A return of 0 means a contact reason with the same External ID already exists, so
            // nothing was saved.
            int retVal = 0;
            int listTypeID = Convert.ToInt32(ListTypes.ContactReason);
            //Check to see if the External ID already exists. If exists, don't save it.
            if (!ExternalIDExists(cr.ExternalId, listTypeID))
            {
                retVal = this.iacda.AddContactReason(cr);
            }
            return retVal;
        }

        public int AddContactReason(ContactReasonData cr, string username, int companyID)
        {
            // The duplicate check is scoped to companyID, and a return of 0 means nothing was
            // saved.
            int retVal = 0;
            int listTypeID = Convert.ToInt32(ListTypes.ContactReason);
            //Check to see if the External ID already exists. If exists, don't save it.
            if (!ExternalIDExists(cr.ExternalId, listTypeID, companyID))
            {
                retVal = this.iacda.AddContactReason(cr, username, companyID);
            }
            return retVal;
        }

        public void RemoveContactReason(int reasonId)
        {
            this.iacda.RemoveContactReason(reasonId);
        }

        public void SetContactReason(ContactReasonData cr)
        {
            this.iacda.SetContactReason(cr);
        }
        #endregion Contact Type/Contact Reason new methods

        #region Insurance Provider
        public InsurancePlan GetInsuranceProvider(int providerId)
        {
            InsurancePlan ip = iacda.GetInsuranceProvider(providerId);
            return ip;
        }

        public void AddInsuranceProvider(InsurancePlan ip)
        {
            // The External ID duplicate check is the only guard here. Unlike
            // ValidateAndAddInsuranceProvider, this method does not validate the plan and gives
            // the caller no feedback when it is skipped.
            int listTypeID = Convert.ToInt32(ListTypes.InsuranceProvider);
            //Check to see if the External ID already exists. If exists, don't save it.
            if (!ExternalIDExists(ip.ExternalId, listTypeID))
            {
                iacda.AddInsuranceProvider(ip);
            }
        }

        public ValidationResults ValidateAndAddInsuranceProvider(InsurancePlan ip)
        {
            int listTypeID = Convert.ToInt32(ListTypes.InsuranceProvider);

            // Validate the target object
            ValidationResults validationResults = ip.Validate();

            //Do not save the Provider if Validation fails.
            //Check to see if the External ID already exists. If exists, don't save it.
            if (validationResults.IsValid)
            {
                if (ExternalIDExists(ip.ExternalId, listTypeID))
                {
                    validationResults.AddResult(new ValidationResult("ExternalId for insurance provider exists.", ip.ExternalId, "errInsuranceProviderExternalIdExists", null, null));
                }
                else
                {
                    iacda.AddInsuranceProvider(ip);
                }
            }
            return validationResults;
        }

        public void SetInsuranceProvider(InsurancePlan ip)
        {
            // When validation fails, nothing is saved and the caller is not told. Use
            // ValidateAndSetInsuranceProvider to receive the results.
            ValidationResults validationResults = ip.Validate();
            if (validationResults.IsValid)
            {
                iacda.SetInsuranceProvider(ip);
            }
        }

        /// <summary>
        /// Updates do not re-check the External ID; only validation gates the save.
        /// </summary>
        public ValidationResults ValidateAndSetInsuranceProvider(InsurancePlan ip)
        {
            // Validate the target object
            ValidationResults validationResults = ip.Validate();
            if (validationResults.IsValid)
            {
                iacda.SetInsuranceProvider(ip);
            }
            return validationResults;
        }

        public void RemoveInsuranceProvider(int providerId)
        {
            iacda.RemoveInsuranceProvider(providerId);
        }

        #endregion Insurance Provider


        #region Physician
        public Physician GetPhysician(int physicianId)
        {
            return this.iacda.GetPhysician(physicianId);
        }

        public void UpdateUnregisteredClinician(ClinicalUser clin)
        {
            iacda.UpdateUnregisteredClinician(clin);
        }

        public void UpdateUnregisteredPhysician(Physician phys)
        {
            iacda.UpdateUnregisteredPhysician(phys);
        }

        /// <summary>
        /// Updates are gated on validation only; the External ID is not re-checked for duplicates.
        /// </summary>
        public ValidationResults ValidateAndUpdatePhysician(Physician phys)
        {
            // Validate the target object
            ValidationResults validationResults = phys.Validate();

            // Save the data if the Validation result is valid
            if (validationResults.IsValid)
            {
                iacda.UpdateUnregisteredPhysician(phys);
            }
            return validationResults;
        }

        public bool UpdateRegisteredPhysicianListInformation(Physician profile)
        {
            return iacda.UpdateRegisteredPhysicianListInformation(profile);
        }

        public void AddUnregisteredClinician(ClinicalUser clinician)
        {
            iacda.AddUnregisteredClinician(clinician);
        }

        public void AddUnregisteredPhysician(Physician physician)
        {
            // Validate the target object
            ValidationResults validationResults = physician.Validate();

            // Save the data if the Validation result is valid
            int listTypeID = Convert.ToInt32(ListTypes.Physician);

            //Mandatory. Save it only if the Validation result is Valid
            if (validationResults.IsValid)
            {
                //Check to see if the External ID already exists. If exists, don't save it.
                if (ExternalIDExists(physician.ExternalId, listTypeID))
                {
                    validationResults.AddResult(new ValidationResult("ExternalId for the Physician exists.", physician.ExternalId, "errPhysicianExternalIdExists", null, null));
                    return;
                }

                iacda.AddUnregisteredPhysician(physician);
            }
        }

        /// <summary>
        /// The physician is saved only when validation passes and no physician with the same
        /// External ID exists. Both kinds of failure come back in the returned results.
        /// </summary>
        public ValidationResults ValidateAndAddPhysician(Physician physician)
        {
            // Validate the target object
            ValidationResults validationResults = physician.Validate();

            // Save the data if the Validation result is valid
            int listTypeID = Convert.ToInt32(ListTypes.Physician);

            //Mandatory. Save it only if the Validation result is Valid
            if (validationResults.IsValid)
            {
                //Check to see if the External ID already exists. If exists, don't save it.
                if (ExternalIDExists(physician.ExternalId, listTypeID))
                {
                    validationResults.AddResult(new ValidationResult("ExternalId for the Physician exists.", physician.ExternalId, "errPhysicianExternalIdExists", null, null));
                }
                else
                {
                    iacda.AddUnregisteredPhysician(physician);
                }
            }

            return validationResults;
        }

        public int GetPhysicianSpecialtyIdByDesc(string description)
        { return this.iacda.GetPhysicianSpecialtyIdByDesc(description); }

        #endregion Physician
        
        #region SleepCenter

        public Office GetSleepLab(int sleepLabId)
        {
            Office sl = this.iacda.GetSleepLab(sleepLabId);
            return sl;
        }

        public int AddSleepLab(Office sleepLab)
        {
            // A return of 0 means a sleep lab (Center list) with the same External ID exists, so
            // nothing was added.
            int sleepLabId = 0;

            int listTypeID = Convert.ToInt32(ListTypes.Center);
            //Check to see if the External ID already exists. If exists, don't save it.
            if (!ExternalIDExists(sleepLab.ExternalId, listTypeID))
            {
                sleepLabId = this.iacda.AddSleepLab(sleepLab);
            }
            return sleepLabId;
        }

        public void AddUnregisteredSleepLab(Office sleepLab)
        {
            // This forces the lab to be stored as unregistered whatever the caller set. The flag
            // is set even when the External ID check then skips the add.
            sleepLab.ToBeRegistered = false;

            int listTypeID = Convert.ToInt32(ListTypes.Center);
            //Check to see if the External ID already exists. If exists, don't save it.
            if (!ExternalIDExists(sleepLab.ExternalId, listTypeID))
            {
                iacda.AddSleepLab(sleepLab);
            }
        }

        public void SetUnregisteredSleepLab(Office sl)
        {
            // The registration flag is cleared before saving, so this path always stores the lab
            // as unregistered.
            sl.ToBeRegistered = false;
            iacda.SetSleepLab(sl);
        }

        #endregion SleepCenter

        public void RemovePhysician(int physicianId)
        {
            this.iacda.RemovePhysician(physicianId);
        }

        public void RemoveSleepLab(int sleepLabId)
        {
            this.iacda.RemoveSleepLab(sleepLabId);
        }

        public void ExpireAllUserPasswordsByCompany(int companyID)
        { this.iacda.ExpireAllUserPasswordsByCompany(companyID); }

        public void TransferPhysicianAssignments(int fromPhysicianId, int toPhysicianId)
        { iacda.TransferPhysicianAssignments(fromPhysicianId, toPhysicianId); }

        public void TransferSleepLabAssignments(int fromSleepLabId, int toSleepLabId)
        { iacda.TransferSleepLabAssignments(fromSleepLabId, toSleepLabId); }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "includeFacilityLogo")]
        public ValidationResults SendEmailMessage(string from, string to, string subject, string body, bool includeFacilityLogo)
        {
            EncoreSmtp esmtp = new EncoreSmtp();
            esmtp.From = from;
            esmtp.To = to;
            esmtp.Subject = subject;
            esmtp.Body = body;

            // Validate the target object
            ValidationResults validationResults = esmtp.Validate();
            // The message is sent only when validation succeeds; otherwise the failures are
            // returned and nothing is sent. The includeFacilityLogo argument is not used by this
            // method.
            if (validationResults.IsValid)
            {
                esmtp.Send();
            }

            return validationResults;
        }

        #region Import/Export

        public bool PersonExists(Guid personGuid)
        {
            return this.iacda.PersonExists(personGuid);
        }

        public bool OfficeExists(Guid officeGuid)
        {
            return this.iacda.OfficeExists(officeGuid);
        }

        public bool InsuranceProviderExists(Guid insuranceProviderGuid)
        {
            return this.iacda.InsuranceProviderExists(insuranceProviderGuid);
        }

        public bool CompanyPersonExists(int companyId, Guid personGuid)
        {
            return this.iacda.CompanyPersonExists(companyId, personGuid);
        }

        public bool CompanyOfficeExists(int companyId, Guid officeGuid)
        {
            return this.iacda.CompanyOfficeExists(companyId, officeGuid);
        }

        public bool CompanyInsuranceProviderExists(int companyId, Guid insuranceProviderGuid)
        {
            return this.iacda.CompanyInsuranceProviderExists(companyId, insuranceProviderGuid);
        }

        public bool CompanyReminderExists(int companyId, Guid reminderGuid)
        {
            return this.iacda.CompanyReminderExists(companyId, reminderGuid);
        }

        public bool CompanyNoteExists(int companyId, Guid noteGuid)
        {
            return this.iacda.CompanyNoteExists(companyId, noteGuid);
        }

        public bool CompanyInteractionExists(int companyId, Guid interactionGuid)
        {
            return this.iacda.CompanyInteractionExists(companyId, interactionGuid);
        }

        #endregion Import/Export

        #region Backup

        public ValidationResults SetCompanyBackupSettings(BackupSettingsData backupSettings)
        {
            // Validate the target object
            ValidationResults validationResults = this.bsValidator.Validate(backupSettings);

            // Save the data if the Validation result is valid
            if (validationResults.IsValid)
            {
                // Save the data to the database
                this.iacda.SetCompanyBackupSettings(backupSettings);
            }

            return validationResults;
        }

        #endregion

        #region Physician, Lsleep Lab and Insurance


        /// <summary>
        /// The clinician object passed in is handed to the data layer to be filled from its GUID
        /// within the given company; nothing is returned.
        /// </summary>
        public void GetClinicianByGuid(int companyId, ClinicalUser clinician)
        {
            this.iacda.GetClinicianByGuid(companyId, clinician);
        }

        public void GetPhysicianByGuid(int companyId, Physician physician)
        {
            this.iacda.GetPhysicianByGuid(companyId, physician);
        }


        public void GetSleepLabByGuid(int companyId, Office sleepLab)
        {
            this.iacda.GetSleepLabByGuid(companyId, sleepLab);
        }

        public void GetInsuranceProviderByGuid(int companyId, InsurancePlan insurancePlan)
        {
            this.iacda.GetInsuranceProviderByGuid(companyId, insurancePlan);
        }

        public void GetOfficeByGuid(int companyId, Office office)
        {
            this.iacda.GetOfficeByGuid(companyId, office);
        }

        #endregion Physician, Lsleep Lab and Insurance


        #region Encore Lists Methods
        
        /// <summary>
        /// The list item is copied into a ContactReasonData and passed through AddContactReason.
        /// This means the External ID duplicate check applies, and a return of 0 means nothing was
        /// added.
        /// </summary>
        public int AddContactReason(EncoreListItem item)
        {
            ContactReasonData cReason = new ContactReasonData();

            //Validation for the ListItem has been taken care of at The Presenter Layer.

            //Populate the cReason object
            cReason.Description = item.DataValue;
            cReason.ID = item.DataID;
            cReason.SortOrder = item.SortOrder;
            cReason.ExternalId = item.ExternalId;
            
            //Call the data layer to add the data into the database
            return AddContactReason(cReason);
        }


        /// <summary>
        /// The same mapping applies to contact types. The duplicate External ID check runs through
        /// AddContactType(ContactTypeData), and a return of 0 means nothing was saved.
        /// </summary>
        public int AddContactType(EncoreListItem item)
        {
            ContactTypeData cType = new ContactTypeData();

            //Validation for the ListItem has been taken care of at The Presenter Layer.

            //Populate the cType object
            cType.Description = item.DataValue;
            cType.ID = item.DataID;
            cType.SortOrder = item.SortOrder;
            cType.ExternalId = item.ExternalId;

            //Call the data layer to add the data into the database
            return AddContactType(cType);
        }

        #endregion Encore Lists Methods


        #region Database Version Validation

        public bool GetDatabaseVersion(string version)
        {
            return this.iacda.GetDatabaseVersion(version);
        }

        public string GetCurrentDatabaseVersion()
        {
            return this.iacda.GetCurrentDatabaseVersion();
        }

        #endregion Database Version Validation
        
        #region External ID Testing

        /// <summary>
        /// Tests the database if there is an existing record with the specified External ID.
        /// The method will take out the user name from the principal in the Thread.
        /// </summary>
        /// <param name="externalID"></param>
        /// <param name="listTypeID"></param>
        /// <returns></returns>
        public bool ExternalIDExists(string externalID, int listTypeID)
        {
            string userName = String.Empty;

            // When the current principal is not an EncoreIdentity, the user name stays an empty
            // string and is still passed to the data layer. The data layer then resolves the
            // company from that name rather than from an explicit company ID.
            EncoreIdentity ei = System.Threading.Thread.CurrentPrincipal.Identity as EncoreIdentity;
            if (ei != null)
            {
                userName = ei.Name;
            }

            return iacda.ExternalIDExists(externalID, listTypeID, userName);
        }

        /// <summary>
        /// Tests the database if there is an existing record with the specified External ID
        /// Explicit method to specify the Company ID to test against. 
        /// </summary>
        /// <param name="externalID"></param>
        /// <param name="listTypeID"></param>
        /// <param name="companyID"></param>
        /// <returns></returns>
        public bool ExternalIDExists(string externalID, int listTypeID, int companyID)
        {
            return iacda.ExternalIDExists(externalID, listTypeID, companyID);
        }

        #endregion External ID Testing


        #region User Defined IList Items

        /// <summary>
        /// Representing the Physician and Sleep Labs User Defined List in the Modal window past from the Presenter.
        /// </summary>
        /// <param name="listItems"></param>
        public void SavePhysicianList(IList<EncoreListItem> listItems)
        {
            EncoreIdentity ei = System.Threading.Thread.CurrentPrincipal.Identity as EncoreIdentity;
            if (ei != null)
            {
                int companyID = ei.CompanyId;
            }
            // Each item is saved one by one under the Physician list type. An empty list writes
            // nothing, and a failure partway leaves the earlier items saved.
            foreach(EncoreListItem item in listItems)
            {
                this._ilda.SetListItem(item, ListTypes.Physician);
            }
        }

        public void SaveSleepLabList(IList<EncoreListItem> listItems)
        {
            EncoreIdentity ei = System.Threading.Thread.CurrentPrincipal.Identity as EncoreIdentity;
            if (ei != null)
            {
                int companyID = ei.CompanyId;
            }
            
            // Items are saved one by one under the Center list type, which is the same list type
            // the sleep lab methods use.
            foreach (EncoreListItem item in listItems)
            {
                this._ilda.SetListItem(item, ListTypes.Center);
            }
        }

        /// <summary>
        /// Gets the ID and GUID from name and External ID
        /// </summary>
        /// <param name="listTypeID"></param>
        /// <param name="externalID"></param>
        /// <param name="recordID"></param>
        /// <returns></returns>
        public Guid GetListTypeGUIDByExternalID(int listTypeID, string externalID, out int recordID)
        {
            EncoreIdentity ei = System.Threading.Thread.CurrentPrincipal.Identity as EncoreIdentity;
            // This overload assumes the thread principal is an EncoreIdentity, because the company
            // ID comes from it directly with no null check.
            int companyID = ei.CompanyId;
            
            return this.iacda.GetListTypeGUIDByExternalID(companyID, listTypeID, externalID, out recordID);
        }

        /// <summary>
        /// Gets the ID and GUID from name and External ID.
        /// Explicit Method for a company ID.
        /// </summary>
        /// <param name="listTypeID"></param>
        /// <param name="externalID"></param>
        /// <param name="companyID"></param>
        /// <param name="recordID"></param>
        /// <returns></returns>
        public Guid GetListTypeGUIDByExternalID(int listTypeID, string externalID, int companyID, out int recordID)
        {
            return this.iacda.GetListTypeGUIDByExternalID(companyID, listTypeID, externalID, out recordID);
        }

        #endregion User Defined IList Items


        #region Entity Settings

        /// <summary>
        /// Settings are resolved up to Patient level for the given patient, without antecedent
        /// values.
        /// </summary>
        public IEntitySettings GetEntitySettingsInEffectForPatient(IEnumerable<EntitySettingDefinition.SettingDefinition> settingDefinitionsToGet, int patientIDToGetSettingsFor)
        {
            return this.GetEntitySettings(settingDefinitionsToGet, EntityHierarchyLevel.Patient, patientIDToGetSettingsFor, false);
        }
        /// <summary>
        /// Settings are resolved up to Company level only, without antecedent values.
        /// </summary>
        public EntitySettings GetEntitySettingsInEffectForCompany(IEnumerable<EntitySettingDefinition.SettingDefinition> settingDefinitionsToGet, int companyIDToGetSettingsFor)
        {
            return this.GetEntitySettings(settingDefinitionsToGet, EntityHierarchyLevel.Company, companyIDToGetSettingsFor, false);
        }

        public EntitySettings GetEntitySettings(IEnumerable<EntitySettingDefinition.SettingDefinition> settingDefinitionsToGet, EntityHierarchyLevel levelToGetSettingsUpTo, int entityIDToGetSettingsFor, bool getAntecedentValues)
        {
            return this.iacda.GetEntitySettings(settingDefinitionsToGet, levelToGetSettingsUpTo, entityIDToGetSettingsFor, getAntecedentValues);
        }

        public void ResetEntitySettings(IEnumerable<EntitySettingDefinition.SettingDefinition> definitionsOfSettingsToReset, EntityHierarchyLevel levelOfEntityToResetSettingsFor, int entityIdToResetSettingsFor)
        {
            // Application-level settings are the fallback every other level resolves to, so
            // resetting them is refused before the data layer is reached. Every other level is
            // passed through unchanged.
            if (levelOfEntityToResetSettingsFor == EntityHierarchyLevel.Application)
            {
                throw new Encore.Exception.ArgumentException("Cannot reset Application level settings. These are the fallback settings for all others, and must be maintained.", levelOfEntityToResetSettingsFor.ToString());
            }
            this.iacda.ResetEntitySettings(definitionsOfSettingsToReset, levelOfEntityToResetSettingsFor, entityIdToResetSettingsFor);
        }

        public ValidationResults SaveEntitySettings(EntitySettings entitySettingsToSave)
        {
            // Validate save
            ValidationResults validationResults = this.entitySettingsValidator.Validate(entitySettingsToSave);

            if (validationResults.IsValid)
            {
                // Ensure no changes are attempted to 'Application-level' settings, e.g. prevent their being saved const-ness
                IEnumerable<EntitySetting> applicationLevelSettingsWithChanges = entitySettingsToSave.Where(entitySetting => (entitySetting.Level == EntityHierarchyLevel.Application) && (entitySetting.IsNew || entitySetting.WasModified));
                // Any Application-level setting that is new or modified makes the whole save fail
                // with an exception, even though validation passed, and nothing in the collection
                // is written. Settings at other levels are saved in the same call only when no
                // Application-level entry has changed.
                if (applicationLevelSettingsWithChanges.Count() > 0)
                {
                    // The exception names the definition type of the first offending setting only.
                    // Other Application-level changes in the same collection are not reported.
                    throw new Encore.Exception.ArgumentException("Cannot modify Application level settings. These are the fallback settings for all others, and must be maintained.", applicationLevelSettingsWithChanges.First().Definition.GetType().FullName);
                }

                // Save the entity settings
                this.iacda.SaveEntitySettings(entitySettingsToSave);
            }

            return validationResults;
        }

        #endregion Entity Settings
        
        #region User Defined Fields

        /// <summary>
        /// Sets the User Defined Values for an Entity.
        /// This method is only used by the Physician/Sleep Lab.
        /// The Key is the guid of the User Defined Field and the Value is the vale that has to be assigned
        /// </summary>
        /// <param name="userName">Name of the user setting the values</param>
        /// <param name="entity">EncoreType for the User Defined Field - Physician/Sleep Lab</param>
        /// <param name="recordID">PHysician/Sleep Lab item ID for which the value has to be assigned.</param>
        /// <param name="keyguidValuePairs">GUID and the value for the User Defined Field.</param>
        public void SetUserDefinedFieldValues(string userName, UserFieldDefinitionEntity entity, int recordID, IDictionary<string, object> keyguidValuePairs)
        {
            this.iacda.SetUserDefinedFieldValues(userName, entity, recordID, keyguidValuePairs);
        }
        #endregion User Defined Fields

        
        #region PatientGroup
        public DBOperationStatus AddPatientGroup(PatientGroup groupInfo)
        {
            // The company for the new group always comes from the current thread principal, never
            // from the group object.
            EncoreIdentity ei = System.Threading.Thread.CurrentPrincipal.Identity as EncoreIdentity;
            return this.iacda.AddPatientGroup(ei.CompanyId, groupInfo);
        }

        public DBOperationStatus UpdatePatientGroupInformation(PatientGroup groupInfo)
        {
            return this.iacda.UpdatePatientGroup(groupInfo);
        }

        public void DeletePatientGroupInformation(int groupID)
        {
            // The delete is scoped to the caller's company, taken from the thread principal,
            // together with the group ID.
            EncoreIdentity ei = System.Threading.Thread.CurrentPrincipal.Identity as EncoreIdentity;
            this.iacda.DeletePatientGroup(ei.CompanyId, groupID);
        }

        public PatientGroup GetPatientGroup(int groupID)
        {
            return this.iacda.GetPatientGroup(groupID);
        }
       
        #endregion


        /// <summary>
        /// Returns all dependency counts
        /// </summary>
        /// <param name="sleepLab">update: Office</param>
        /// <returns></returns>
        public SleepLabDependancies GetSleepLabAssociations(SleepLabDependancies sleepLab)
        {
            // Get all dependants associated with this Sleep Lab
            SleepLabDependancies labDependants;
            labDependants = iacda.GetSleepLabDependencyCounts(sleepLab);
            return labDependants;
        }

        #endregion
    }
}
