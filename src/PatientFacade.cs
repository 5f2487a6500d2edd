using System;
using System.Collections.Generic;
using System.Threading;
using Encore.DataContainers;
using Encore.DataContainers.BusinessUnits;
using Encore.DataContainers.Communications;
using Encore.DataContainers.Entity;
using Encore.DataContainers.People;
using Encore.DataContainers.Prescription;
using Encore.DataContainers.Security;
using Encore.DataContainers.Settings;
using Encore.EDI.DataContainers;
using Encore.DAL.Interface;
using Encore.DAL.SQLServer.Prescription;
using Encore.Exception;
using Encore.DI;
using Encore.SqlServer.Contract;
using Encore.BL.Validation.Interface;
using Encore.BL.Security;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using Encore.Utilities;
using Encore.DAL.Interface.Reporting;
using Encore.BL.Infrastructure;
using Encore.Logger;
using Encore.BL.Interface.Prescription;
using Encore.DataContainers.CustomQuestionnaire;
using Encore.DAL.Publisher;
using Encore.DAL.Publisher.Events;
using System.Diagnostics.CodeAnalysis;
using Encore.Features.Util;

namespace Encore.BL
{
    /// <summary>
    /// Provides an abstraction between code and physical data access implementation.
    /// </summary>
    public class PatientFacade
    {
        #region Fields
        private IPatientDataAccess ipda;
        private IOfficeDataAccess iofficeDataAccess;
        private UserFacade userFacade;

        /// <summary>
        /// This is resolved once per instance. Since only the shared instance exists, it is
        /// resolved once.
        /// </summary>
        private IEntitySettingsValidator entitySettingsValidator = (IEntitySettingsValidator)DIContext.GetObject("EntitySettingsValidator");
        #endregion

        private PatientFacade()
        {
            try
            {
                ipda = (IPatientDataAccess)DIContext.GetObject("PatientDataAccess");
                iofficeDataAccess = (IOfficeDataAccess)DIContext.GetObject("OfficeDataAccess");
                userFacade = UserFacade.Factory();                
            }
            catch (System.Exception ex)
            {
                // Any failure resolving the data-access objects is rethrown as
                // DataAccessException, with the original exception kept as the inner exception.
                throw new DataAccessException("PatientFacade::Factory could not connect to database", ex);
            }
        }

		/// <summary>
		/// A single shared instance is built when the type is first used. A failing data-access
		/// lookup in the constructor therefore surfaces as a TypeInitializationException that wraps
		/// the DataAccessException.
		/// </summary>
		private static PatientFacade patientFacade = new PatientFacade();
		/// <summary>
		/// The publisher is shared by all callers, because activation events are raised from a
		/// static method.
		/// </summary>
		private static IEventPublisher _publisher = new FrameworkEventPublisher();
		/// <summary>
		/// Factory method to create PatientFacade instance.
		/// </summary>
		/// <returns>PatientFacade instance</returns>
        public static PatientFacade Factory()
        {
            return patientFacade;
        }
		/// <summary>
		/// Sets the active status of the patient's BiLevel trial.
		/// </summary>
		public void SetPatientsBiLevelTrialActiveStatus(int patientID, bool activelBiLevelTrialStatus, int companyID)
		{
			ipda.SetPatientsBiLevelTrialActiveStatus(patientID, activelBiLevelTrialStatus,companyID);
		}
        /// <summary>
        /// Queries for patient summary data.
        /// </summary>
        /// <param name="patientID">query filter</param>
        /// <param name="candidate">query filter</param>
        /// <param name="biLevelTrialEndDate">query filter</param>
        /// <param name="active">query filter</param>        
        public void GetPatientBiLevelTrialStatuses(int patientID, out bool candidate, out DateTime biLevelTrialEndDate, out bool? active)
		{
            ipda.GetPatientBiLevelTrialStatuses(patientID, out candidate, out biLevelTrialEndDate , out active);
		}		
		/// <summary>
		/// Determines whether a patient with the given GUID exists.
		/// </summary>
		/// <param name="patientGUID">The GUID returned from the patient search for a remote patient search. This GUID will be the unique ID of the patient.</param>
		/// <returns>True if patient is found, false if not found.</returns>
		/// <exception cref="EncoreNetException">For any DB or Other issues encountered while processing the request.</exception>
		public bool GetPatientByGUID(Guid patientGUID)
        {
            return ipda.GetPatientByGUID(patientGUID);
        }	
		/// 
		/// <param name="patientGUID">Patient GUID</param>
		/// <param name="companyId">Company Id</param>
		/// <returns><c>true</c> when matching patient is avilable for the companyId else <c>false</c></returns>
		public bool DoesPatientGuidExistByCompany(Guid patientGUID, int companyId)
		{
			return ipda.DoesPatientGuidExistByCompany(patientGUID,companyId);
		}

        public AccessLevelTypes GetUserAccessLevelByPatientID(String username, int patientId)
        {
            AccessLevelTypes accessLevelType = ipda.GetUserAccessLevelByPatientID(username, patientId);
            return accessLevelType;
        }

        /// <summary>
        /// Updates the patient.
        /// </summary>
        /// <remarks> Updates the patient details, Patient Settings and User Associations.</remarks>
        /// <param name="patient">The details of the patient that is to be updated.</param>
        /// <param name="patientSettings"> </param>
        /// <param name="sleepDocID"> </param>
        /// <param name="pcpID"> </param>
        /// <param name="clinicianID"> </param>
        /// <param name="validationResults"></param>        
        /// <returns>
        /// Boolean indicating whether Patient update was successful or not.
        /// </returns>
		[Obsolete("This method has been moved to the PatientManager BO with added functionality of recalculation on time zone change")]
        public bool UpdatePatient(Patient patient, EntitySettings patientSettings, int sleepDocID, int pcpID, int clinicianID, out ValidationResults validationResults)
        {
            //Validate patient
            validationResults = patient.Validate();

            //Validate patient settings. this is always cloned from the existing entity settings so this will
            //never be null in normal scenario and can never be null if called through UI
            validationResults.AddAllResults(entitySettingsValidator.Validate(patientSettings));

            // Patient and settings validation results are combined, and nothing is saved unless
            // both are valid. The caller receives the results through the out parameter either
            // way.
            bool isUpdated = false;
            //If no validation errors then call UpdatePatient() to do a save and return true
            if (validationResults.IsValid)
            {
                UpdatePatient(patient, patientSettings, sleepDocID, pcpID, clinicianID);
                isUpdated = true;
            }

            return isUpdated;
        }

        public EncoreTimeZone GetPatientTimeZone(int patientID)
        {
            EncoreTimeZone timezone = iofficeDataAccess.GetTzOffsetByPatient(patientID);
            return timezone;
        }

        /// <summary>
        /// Updates the patient.
        /// </summary>
        /// <remarks> Updates the patient details, Patient Settings and User Associations.</remarks>
        /// <param name="patient">The details of the patient that is to be updated.</param>
        /// <param name="patientSettings"> </param>
		[SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "clinicianIDold")]
		[Obsolete("This method has been moved to the PatientManager BO with added functionality of recalculation on time zone change")]
		[SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "pcpIDold")]
		[SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "sleepDocIDold")]
		public void UpdatePatient(Patient patient, EntitySettings patientSettings, int sleepDocIDold, int pcpIDold, int clinicianIDold)
        {
            // Every write below, including entity settings and group assignments, shares this
            // transaction. On any exception it is rolled back and the original exception is
            // rethrown with its stack intact.
            IDALTransaction tran = (IDALTransaction)DIContext.GetObject("DALTransaction");
            tran.BeginTransaction();
            try
            {
                //CALPT-155 office will be set to null during any other update operation we need to prevent that 
                if (patient.DmeOffice.Id <1)
                {
                    OfficeFacade officeFacade = OfficeFacade.Factory();
                    patient.DmeOffice.Id = officeFacade.GetOfficeIdByPersonId(patient.PrimaryClinician.AssociatedPerson.Id);
                }   
                //Retrieve old values for user association - these will be used later for updating
                PatientDemographics patientDemographics = ipda.GetPatientDemographics(patient.PatientID);

                ipda.UpdatePatient(patient);

                //Following 3 if clauses determine if the given Person has been associated with any
                //other physician and removes the assignment for that Person(so that there is a max of
                //1 assignment for each user for a patient)

                //Remove the old assignments and do a new assignment for 
                //the ones where users are still the same as the previous user.
                //Do this only for users whose id has changed
                if(patientDemographics.SleepDoctorID != patient.SleepDoc.AssociatedPerson.Id ||
                    patientDemographics.PcpID != patient.Pcp.AssociatedPerson.Id ||
                    patientDemographics.ClinicianID != patient.PrimaryClinician.AssociatedPerson.Id)
                {
                    ipda.UnassignAllUsersFromPatient(patient.AssociatedPerson.Id);
                    // An ID of 0 means no one is assigned to that role, and no row is written for
                    // it.
                    if (patient.PrimaryClinician.AssociatedPerson.Id != 0)
                    {
                        ipda.AssignPatientToUser(patient.AssociatedPerson.Id, patient.PrimaryClinician.AssociatedPerson.Id);
                    }

                    if (patient.SleepDoc.AssociatedPerson.Id != 0)
                    {
                        ipda.AssignPatientToUser(patient.AssociatedPerson.Id, patient.SleepDoc.AssociatedPerson.Id);
                    }

                    if (patient.Pcp.AssociatedPerson.Id != 0)
                    {
                        ipda.AssignPatientToUser(patient.AssociatedPerson.Id, patient.Pcp.AssociatedPerson.Id);
                    }
                }

                //Update entity settings using app config facade - should be last because we need patient id to be available for
                //the update
                AppConfigFacade appConfigFacade = AppConfigFacade.Factory();
                // The settings are saved after the patient row, inside the same transaction.
                appConfigFacade.SaveEntitySettings(patientSettings);

                //Update Patient Group Settings
                EncoreIdentity newIdentity = (EncoreIdentity)Thread.CurrentPrincipal.Identity;

                // Groups are saved only when the group filter is on and the list has at least one
                // entry. A null or empty list leaves the existing group assignments as they are.
                if (newIdentity.IsPatientGroupFilterEnabled && patient.PatientGroups != null && patient.PatientGroups.Count > 0)
                {
                    SavePatientGroupSettings(newIdentity.CompanyId, patient.PatientID, patient.PatientGroups);
                }

                tran.CommitTransaction();
            }
            catch
            {
                tran.RollbackTransaction();
                throw;
            }
        }

        public void UpdatePatientUsageScore(int patientId, int usageDays, float usagePercent)
        {
            ipda.UpdatePatientUsageScore(patientId, usageDays, usagePercent);
        }

        /// <summary>
        /// This collects only the group IDs and hands them to the data layer as the patient's group
        /// assignment for the company.
        /// </summary>
        public void SavePatientGroupSettings(int companyId, int patientId, IList<PatientGroup> patientGroups)
        {
            IList<int> patientGroupIds = new List<int>();

            for (int index = 0; index < patientGroups.Count; index++)
            {
                patientGroupIds.Add(patientGroups[index].ID);
            }

            ipda.UpdatePatientGroupAssignment(companyId, patientId, patientGroupIds);
        }

        /// <summary>
        /// Adds a new patient.
        /// </summary>
        /// <remarks></remarks>
        /// <param name="patient">Details of the Patient that is to be added.</param>
        /// <param name="patientSettings" ></param>
        /// <param name="validationResults"></param>
        /// <returns>
        /// Boolean indicating whether Patient creation is successful or not.
        /// </returns>        
        public bool AddPatient(Patient patient, EntitySettings patientSettings, out ValidationResults validationResults)
        {
            //Validate patient
            validationResults = patient.Validate();

            //Validate patient settings. this is always cloned from the existing entity settings so this will
            //never be null in normal scenario and can never be null if called through UI
            validationResults.AddAllResults(entitySettingsValidator.Validate(patientSettings));

            //Add patient details and patient settings - if validation results are valid
            bool isAdded = false;
            // The patient is inserted only when both the patient and the settings validate.
            if (validationResults.IsValid)
            {
                AddPatient(patient, patientSettings);
                isAdded = true;
            }

            return isAdded;
        }

        /// <summary>
        /// Adds a new patient.
        /// </summary>
        /// <remarks>
        /// The method ensures the creation of a transaction so that the patient data and patient settings data
        /// is written in one transaction.</remarks>
        /// <param name="patient">Details of the Patient that is to be added.</param>
        /// <param name="patientSettings"></param>
        private void AddPatient(Patient patient, EntitySettings patientSettings)
        {
            // The patient insert, settings, user assignments and groups are committed together or
            // rolled back together.
            IDALTransaction tran = (IDALTransaction)DIContext.GetObject("DALTransaction");
            tran.BeginTransaction();
            try
            {
                //CALPT-155 office will be set to null during any other update operation we need to prevent that 
                if (patient.DmeOffice.Id < 1)
                {
                    OfficeFacade officeFacade = OfficeFacade.Factory();
                    patient.DmeOffice.Id = officeFacade.GetOfficeIdByPersonId(patient.PrimaryClinician.AssociatedPerson.Id);
                }   
                // The returned ID is needed before the settings can be saved, because new
                // patient-level settings carry no entity ID yet.
                int patientId = ipda.InsertPatient(patient);

                //Set the entity id in patient settings entity to patient id and then

                if (patientSettings != null)
                {
                    //CALPT-571 : 1.Changes made on Patient entity settings are considered as unsaved changes
                    //            2.New patient entity settings are not saved in the database
                    //            3.Patient entity setting changes are not getting reflected in therapy data import
                    foreach (EntitySetting entitySetting in patientSettings)
                    {
                        // Only patient-level settings are stamped with the new ID. Settings
                        // inherited from higher levels keep their own entity IDs.
                        if (entitySetting.Level == EntityHierarchyLevel.Patient)
                        {
                            entitySetting.SetEntityId(patientId);
                        }
                    }
                    //Save patient settings using app config facade - should be last because we need patient id to be available for
                    //the update
                    AppConfigFacade appConfigFacade = AppConfigFacade.Factory();
                    appConfigFacade.SaveEntitySettings(patientSettings);
                }

                //Insert association records into UserPatient table
                if (patient.PrimaryClinician.AssociatedPerson.Id != 0)
                {
                    ipda.AssignPatientToUser(patient.AssociatedPerson.Id, patient.PrimaryClinician.AssociatedPerson.Id);
                }
                if (patient.SleepDoc.AssociatedPerson.Id != 0)
                {
                    ipda.AssignPatientToUser(patient.AssociatedPerson.Id, patient.SleepDoc.AssociatedPerson.Id);
                }
                if (patient.Pcp.AssociatedPerson.Id != 0)
                {
                    ipda.AssignPatientToUser(patient.AssociatedPerson.Id, patient.Pcp.AssociatedPerson.Id);
                }

                EncoreIdentity newIdentity = (EncoreIdentity)Thread.CurrentPrincipal.Identity;

                if (newIdentity.IsPatientGroupFilterEnabled && patient.PatientGroups != null && patient.PatientGroups.Count > 0)
                {
                    SavePatientGroupSettings(newIdentity.CompanyId, patient.PatientID, patient.PatientGroups);
                }

                tran.CommitTransaction();
            }
            catch
            {
                tran.RollbackTransaction();
                throw;
            }
        }

        /// <summary>
        /// This overload runs without a transaction and saves no settings or groups. The user name
        /// is passed through to each data-layer call.
        /// </summary>
        public void AddPatient(Patient patient, string userName, int companyId)
        {
            ipda.InsertPatient(patient, userName, companyId);
            //Insert association records into UserPatient table
            if (patient.PrimaryClinician.AssociatedPerson.Id != 0)
            {
                ipda.AssignPatientToUser(patient.AssociatedPerson.Id, patient.PrimaryClinician.AssociatedPerson.Id, userName);
            }
            if (patient.SleepDoc.AssociatedPerson.Id != 0)
            {
                ipda.AssignPatientToUser(patient.AssociatedPerson.Id, patient.SleepDoc.AssociatedPerson.Id, userName);
            }
            if (patient.Pcp.AssociatedPerson.Id != 0)
            {
                ipda.AssignPatientToUser(patient.AssociatedPerson.Id, patient.Pcp.AssociatedPerson.Id, userName);
            }
        }
        public void AddPatientContact(ContactData patientContact)
        {
            ipda.AddPatientContact(patientContact);
        }

        public void AddPatientContact(ContactData patientContact, int companyId)
        {
            ipda.AddPatientContact(patientContact, companyId);
        }

        public void AddPatientContact(ContactData patientContact, string userName, int companyId)
        {
            ipda.AddPatientContact(patientContact, userName, companyId);
        }


        /// <summary>
        /// Activates a patient.
        /// </summary>
        public void ActivatePatient(int patientId)
        {
            ActivatePatient(patientId, false);
        }

        /// <summary>
        /// Deactivates a patient.
        /// </summary>
        public void InactivatePatient(int patientId)
        {
            InactivatePatient(patientId, false);
        }

        /// <summary>
        /// Activates a patient.
        /// </summary>
        public void ActivatePatient(int patientId, bool createInteraction)
        {
            // The same data-layer call serves both directions; true marks the patient active.
            ipda.ActivatePatient(patientId, true);

            if (createInteraction)
            {
                // Without an EncorePrincipal on the thread, no interaction is recorded, but the
                // activation and the event still happen.
                EncorePrincipal principal = Thread.CurrentPrincipal as EncorePrincipal;

                if (principal != null)
                {
                    EncoreIdentity identity = principal.EncoreIdentity;
                    InteractionData data = new PatientActiveData();
                    data.CreatedByPersonID = identity.UserId;
                    data.InteractionCompanyID = identity.CompanyId;
                    data.PatientID = patientId;

                    AddInteraction(data);
                }
            }
            // Publish Patient Activation StatusChanged event.
            PublishPatientActivationStatusChangedEvent(patientId);
        }

        /// <summary>
        /// Deactivates a patient.
        /// </summary>
        public void InactivatePatient(int patientId, bool createInteraction)
        {
            // false marks the patient inactive.
            ipda.ActivatePatient(patientId, false);

            if (createInteraction)
            {
                EncorePrincipal principal = Thread.CurrentPrincipal as EncorePrincipal;

                if (principal != null)
                {
                    EncoreIdentity identity = principal.EncoreIdentity;
                    InteractionData data = new PatientInactiveData();
                    data.CreatedByPersonID = identity.UserId;
                    data.InteractionCompanyID = identity.CompanyId;
                    data.PatientID = patientId;
                    AddInteraction(data);
                }
            }
            // Publish Patient InactivationStatus event.
            PublishPatientActivationStatusChangedEvent(patientId);
        }

        /// <summary>
        /// Retrieves the detailed information about a Patient.
        /// </summary>
        /// <param name="patientId">ID of the Patient.</param>
        /// <param name="userName"></param>
        /// <returns>Patient info.</returns>
        public Patient GetPatientDetail(int patientId, string userName)
        {
            Patient patient = ipda.GetPatientDetail(patientId, userName);

            EncoreIdentity identity = (EncoreIdentity)Thread.CurrentPrincipal.Identity;

            // A null identity skips the groups. A non-null identity that is not an EncoreIdentity
            // makes the cast above throw.
            if (identity != null && identity.IsPatientGroupFilterEnabled)
            {
                patient.PatientGroups = ipda.GetPatientGroups(patientId, userName);
            }
            return patient;
        }

        public bool PatientExists(string govtID, out Patient patient)
        {
            //Get the principal object
            string userName = string.Empty;
            // For an identity of another type, an empty user name is passed to the lookup.
            EncoreIdentity identity = Thread.CurrentPrincipal.Identity as EncoreIdentity;
            if (identity != null)
            {
                userName = identity.Name;
            }
            //Call the actual DAL.
            return ipda.PatientExists(govtID, userName, out patient);
        }

        /// <summary>
        /// Retrieves the detailed information about a Patient.
        /// </summary>
        /// <param name="patientId">ID of the Patient.</param>
        /// <param name="userName"></param>
        /// <returns>Patient info with rw or ro access level.</returns>
        public AccessLevelCarrier<Patient> GetPatientDetailWAccessLvl(int patientId, string userName)
        {
            return ipda.GetPatientDetailWAccessLvl(patientId, userName);
        }

        public ClinicalUser GetClinicianByPatientID(int patientID)
        {
            ClinicalUser user = ipda.GetClinicianByPatientID(patientID);
            return user;
        }

        public Physician GetSleepDoctorByPatientId(int patientId)
        {
            return ipda.GetSleepDoctorByPatientId(patientId);
        }

        /// <summary>
        /// Retrieves the patient header information required for display purposes.
        /// </summary>
        /// <param name="patientId">ID of the Patient.</param>
        /// <returns>PatientHeader info.</returns>
		public PatientDemographics GetPatientDemographics(int patientId)
        {
            FormsSecurityFacade formsSecUserFacade = FormsSecurityFacade.Factory();
            // Returns the data for WhoAmI with in the UserPersonProfile includes verbose office informaion
            UserPersonProfile userProfile = this.userFacade.GetProfile(Thread.CurrentPrincipal.Identity.Name);

            // The facility shown is the current user's own office, not the patient's.
            return GetPatientDemographics(patientId, userProfile.WhoAmI.PersonsOffice.Id);
        }

        public PatientDemographics GetPatientSummary(int patientId)
        {
            OfficeFacade officeFacade = OfficeFacade.Factory();
            int officeId = officeFacade.GetOfficeIdByPersonId(patientId);
            return GetPatientDemographics(patientId, officeId);
        }

        /// <summary>
        /// Retrieves the header information for a patient as found by the provided patientID.
        /// </summary>
        /// <param name="patientId">Sequential identifier for a patient.</param>
        /// <param name="officeId">Sequential identifier for a office.</param>
        /// <returns>PatientHeader</returns>
        public PatientDemographics GetPatientDemographics(int patientId, int officeId)
        {
            // The time zone is looked up by patient, while the facility fields come from the
            // office ID passed in.
            PatientDemographics demographics = ipda.GetPatientDemographics(patientId);
            EncoreTimeZone timezone = iofficeDataAccess.GetTzOffsetByPatient(patientId);
            OfficeFacade officeFacade = OfficeFacade.Factory();
            Office office = officeFacade.GetOfficeInfo(officeId);
            demographics.FacilityName = office.Name;
            demographics.FacilityAddress = office.Address.Street1;
            demographics.FacilityAddress2 = office.Address.Street2;
            demographics.FacilityCity = office.Address.City;
            demographics.FacilityState = office.Address.State;
            demographics.FacilityPostalCode = office.Address.PostalCode;
            demographics.FacilityLogo = officeFacade.GetOfficeLogo(office.Id);
            demographics.TimeZoneOffset = timezone.TimeZoneOffset;
            // The patient ID is set from the argument, overriding whatever the demographics record
            // held.
            demographics.PatientID = patientId;

            return demographics;
        }

        /// <summary>
        /// Retrieves a list of patients.
        /// </summary>
        /// <remarks> </remarks>
        /// <param name="searchType"></param>
        /// <param name="filterType"></param>
        /// <param name="filterValue"></param>
        /// <param name="page"></param>
        /// <param name="resultsPerPage"></param>
        /// <param name="orderBy"></param>
        /// <param name="sortOrder"></param>
        /// <param name="recordCount"></param>
        /// <returns>Collection of patient name, patient ID tuple</returns>
        public IList<PatientUsage> GetPatientList(PatientSearchType searchType, FilterType filterType, string filterValue,
            int page, int resultsPerPage, string orderBy, string sortOrder, out int recordCount)
        {            
            IList<PatientUsage> patients = ipda.GetPatientList(searchType, filterType, filterValue, page, resultsPerPage, orderBy, sortOrder, out recordCount);
            return patients;
        }

        public IList<PhysicianSearchResult> GetPatientPhysicianSearchResults(string filterValue, int page, int resultsPerPage,
            string orderBy, string sortOrder, out int pageCount)
        {
            IList<PhysicianSearchResult> physicians = ipda.GetPatientPhysicianSearchResults(filterValue, page, resultsPerPage,
                orderBy, sortOrder, out pageCount);
            return physicians;
        }

        /// <summary>
        /// Gets the total unfiltered number of records in a given list based on the selected filter type.
        /// </summary>
        /// <param name="searchType"></param>
        /// <param name="filterType">Filter type</param>
        /// <param name="filterValue">Filter Search text</param>
        /// <returns>Total number of unfilterd records</returns>
        public int GetPatientListCounts(PatientSearchType searchType, FilterType filterType, string filterValue)
        {
            int pageCount = 0;
            int recordCount = 0;
            // Page 1 with int.MaxValue rows per page puts every match on one page. The sort
            // arguments then have no effect, and only recordCount is kept; the page count is
            // discarded.
            ipda.GetPatientList(searchType, filterType, filterValue, 1, int.MaxValue, "FullName", "Ascending", true, ref pageCount, ref recordCount);
            return recordCount;
        }

        /// <summary>
        /// Returns an enumeration of interactions for a given patient ID.
        /// </summary>
        /// <param name="patientID"></param>
        /// <returns></returns>
        public IList<InteractionData> GetInteractionReportsByPatient(int patientID)
        {
            return ipda.GetInteractionReportsByPatient(patientID);
        }

        ///<summary>
        /// Retrieves the patient contacts .
        ///</summary>
        /// <param name="patientId"></param>
        /// <param name="interactionId"></param>
        /// <returns>IList of patient contacts</returns>
        public IList<ContactData> GetContactsByPatient(int patientId, int interactionId)
        {
            return ipda.GetContactsByPatient(patientId, interactionId);
        }

        /// <summary>
        /// Retrieves the patient contacts .
        /// </summary>
        /// <param name="patientId"></param>
        /// <returns>IList of patient contacts</returns>
        public IList<ContactData> GetContactsByPatient(int patientId)
        {
            IList<ContactData> contacts = ipda.GetContactsByPatient(patientId);
            return contacts;
        }

        public bool AddContact(ContactData contact)
        {
            bool result = ipda.AddContact(contact);
            return result;
        }

        public ValidationResults AddContactWithValidation(ContactData contact)
        {
            // The validator is resolved on each call. The contact is added only when validation
            // passes, and the results are returned either way.
            IContactValidator validator = (IContactValidator)DIContext.GetObject("ContactValidator");

            ValidationResults results = validator.Validate(contact);

            if (results.IsValid)
            {
                ipda.AddContact(contact);
            }

            return results;
        }

        public int GetPatientStartOfDayHour(int patientId)
        {
            return ipda.GetPatientStartOfDayHour(patientId);
        }

        /// <summary>
        /// Gets the patient photo.
        /// </summary>
        /// <param name="patientId">patient id of the patient for which the photo is required</param>
        /// <returns>An image object which has the contents of the patient's photo.</returns>
        public object GetPatientPhoto(int patientId)
        {
            object bitmap = ipda.GetPatientPhoto(patientId);
            return bitmap;
        }

        /// <summary>
        /// Sets the patient photo.
        /// </summary>
        /// <param name="patientId">patient id of the patient for which the photo is required</param>
        /// <param name="photo">the image of the patient in a byte array</param>
        public void SetPatientPhoto(int patientId, byte[] photo)
        {
            // Only an 80 by 100 thumbnail is stored; the full photo bytes are not kept.
            byte[] thumbnail = Utility.GetThumbnail(80, 100, photo);
            ipda.SetPatientPhoto(patientId, thumbnail);
        }

        /// <summary>
        /// Sets the patient photo.
        /// </summary>
        /// <param name="patientId">patient id of the patient for which the photo is required</param>
        /// <param name="photo">the image of the patient in a byte array</param>
        /// <param name="userName"></param>
        /// <param name="comapanyId"></param>
        public void SetPatientPhoto(int patientId, byte[] photo, string userName, int comapanyId)
        {
            // This stores the same thumbnail as the overload above, with the user name and company
            // ID passed through to the data layer.
            byte[] thumbnail = Utility.GetThumbnail(80, 100, photo);
            ipda.SetPatientPhoto(patientId, thumbnail, userName, comapanyId);
        }

        public IList<FOSQData> GetFOSQuestionnaires(int patientID)
        {
            return ipda.GetFOSQuestionnaires(patientID);
        }

        public IList<ShortFOSQData> GetShortFOSQuestionnaires(int patientID)
        {
            return ipda.GetShortFOSQuestionnaires(patientID);
        }

        public IList<ESSData> GetESSQuestionnaires(int patientID)
        {
            return ipda.GetESSQuestionnaires(patientID);
        }

        public IList<FollowUpFormData> GetFollowUpQuestionnaires(int patientID)
        {
            return ipda.GetFollowUpQuestionnaires(patientID);
        }

        public IList<CustomQuestionnaireInteractionData> GetCustomQuestionnaires(int patientID)
        {
            return ipda.GetCustomQuestionnaires(patientID);
        }

        public IList<CustomQuestionnaireInteractionData> GetCustomQuestionnaires(int patientID, int interactionID)
        {
            return ipda.GetCustomQuestionnaires(patientID, interactionID);
        }

        public IList<FOSQData> GetFOSQuestionnaires(int patientID, int interactionID)
        {
            return ipda.GetFOSQuestionnaires(patientID, interactionID);
        }

        public IList<ShortFOSQData> GetShortFOSQuestionnaires(int patientID, int interactionID)
        {
            return ipda.GetShortFOSQuestionnaires(patientID, interactionID);
        }

        public IList<ESSData> GetESSQuestionnaires(int patientID, int interactionID)
        {
            return ipda.GetESSQuestionnaires(patientID, interactionID);
        }

        public IList<FollowUpFormData> GetFollowUpQuestionnaires(int patientID, int interactionID)
        {
            return ipda.GetFollowUpQuestionnaires(patientID, interactionID);
        }

        public int GetPatientIDByPatientUUID(string patientUUID)
        {
            int patientId = ipda.GetPatientIDByPatientUUID(patientUUID);
            return patientId;
        }

        public int GetPatientIDByGuid(Guid patientGuid)
        {
            return ipda.GetPatientIDByGuid(patientGuid);
        }

        public Guid GetPatientGUIDByID(int patientID)
        {
            return ipda.GetPatientGUIDByID(patientID);
        }

        public int GetPatientCompanyId(int patientId)
        {
            return ipda.GetPatientCompanyId(patientId);
        }

        public IList<GenericListItem> GetPatientsAssignedToSleepLab(int sleepLabId)
        {
            IList<GenericListItem> patients = ipda.GetPatientsAssignedToSleepLab(sleepLabId);
            return patients;
        }

        public IList<GenericListItem> GetPatientsAssignedToOffice(int officeId)
        {
            IList<GenericListItem> patients = ipda.GetPatientsAssignedToOffice(officeId);
            return patients;
        }

        public IList<GenericListItem> GetPatientsAssignedToCompany()
        {
            IList<GenericListItem> patients = ipda.GetPatientsAssignedToCompany();
            return patients;
        }        

        public IList<GenericListItem> GetPatientsAssignedToPhysician(int physicianID)
        {
            IList<GenericListItem> patients = ipda.GetPatientsAssignedToPhysician(physicianID);
            return patients;
        }

        public IList<GenericListItem> GetPatientsAssignedToInsuranceProvider(int insProvID)
        {
            IList<GenericListItem> patients = ipda.GetPatientsAssignedToInsuranceProvider(insProvID);
            return patients;
        }

        /// <summary>
        /// Transfers the Patient from one Person(From) to another Person(To)
        /// </summary>
        /// <param name="patientId"></param>
        /// <param name="fromUid">UserID of the person that is moved out of the patient.</param>
        /// <param name="toUid">UserID of the person that is moved into the patient.</param>
        public void TransferPatient(int patientId, int fromUid, int toUid)
        {
            ipda.TransferPatient(patientId, fromUid, toUid);
        }
        
		[Obsolete("Use the AddNote() method that returns ValidationResults")]
        public void AddNote(Note note)
        {
            ipda.AddNote(note);
        }
        
        /// <summary>
        /// 
        /// </summary>
        /// <param name="note">Note</param>
        /// <returns>ValidationResults</returns>
        public ValidationResults AddNoteWithValidation(Note note)
        {
            // The note is saved only when valid, and the validation results are always returned.
            INoteValidator validator = (INoteValidator)DIContext.GetObject("NoteValidator");
            ValidationResults results = validator.Validate(note);
            if (results.IsValid)
            {
                ipda.AddNote(note);
            }
            return results;
        }
        /// <summary>
        /// this method  retrives notes data by the given patitn id
        /// </summary>
        /// <param name="patientId">Patient ID</param>
        /// <returns>IList</returns>
        public IList<Note> GetNotes(int patientId)
        {
            // The empty list is replaced by the data-layer result.
            IList<Note> notes = new List<Note>();
            notes = ipda.GetNotes(patientId);
            IPersonDataAccess pDa = (IPersonDataAccess)DIContext.GetObject("PersonDataAccess");

            //Retrieve the separate User & Person data as required to complete data
            foreach (Note n in notes)
            {
                // The author's user ID is kept before Author is overwritten, because the fallback
                // below needs it.
                int nAuthorUserId = n.Author.Id;
                n.Author = userFacade.GetPersonByUserId(nAuthorUserId);

                //If nor full author/person record was found (Null returned), go direct to Person data
                //This occurs when EAUsers are Creators of Private Notes
                if (n.Author == null)
                {
                    PersonData pd = pDa.GetPersonData(nAuthorUserId);
                    n.Author = new Person();
                    n.Author.FirstName = pd.FirstName;
                    n.Author.FirstNamePronunciation = pd.FirstNamePronunication;
                    n.Author.GUID = pd.GUID;
                    n.Author.Id = pd.Id;
                    n.Author.LastName = pd.LastName;
                    n.Author.LastNamePronunciation = pd.LastNamePronunication;
                    n.Author.MiddleName = pd.MiddleName;
                    n.Author.Title = pd.Title;
                }
                // The cast relies on notes of type CLINICIAN always being ClinicianNote instances.
                if (n.Type == NoteType.CLINICIAN)
                {
                    ClinicianNote cn = (ClinicianNote)n;
                    // Notes without a recipient keep a null recipient.
                    if (cn.Recipient != null)
                    {
                        cn.Recipient.AssociatedPerson = userFacade.GetPersonByUserId(cn.Recipient.AssociatedPerson.Id);
                    }
                }
            }
            return notes;
        }
        
        /// <summary>
        /// this method retrives patiendetails like startofday,tzoffset and clinicianusername
        /// based on given patient id
        /// </summary>
        /// <param name="patientId">Patient ID</param>
        /// <param name="startOfDayHour">Start of Day</param>
        /// <param name="tzOffset">Time Zone Offset</param>
        /// <param name="clinicianUserName">Clinician User Name</param>
        public void GetPatientDetailsForNotifications(int patientId, ref int startOfDayHour, ref double tzOffset, ref string clinicianUserName)
        {
            ipda.GetPatientDetailsForNotifications(patientId, ref startOfDayHour, ref tzOffset, ref clinicianUserName);
        }

        public void AddFOSQ(FOSQData fosq)
        {
            ipda.AddFOSQ(fosq);
        }
        
        public void AddShortFOSQ(ShortFOSQData shortfosq)
        {
            ipda.AddShortFOSQ(shortfosq);
        }

        public void AddFollowUp(FollowUpFormData fufData)
        {
            ipda.AddFollowUp(fufData);
        }

        public void AssignPatientToUser(int patientID, int userID)
        {
            ipda.AssignPatientToUser(patientID, userID);
        }

        public string GetLastDeviceSNByPatient(int patientID)
        {
            string deviceSN = ipda.GetLastDeviceSNByPatient(patientID);
            return deviceSN;
        }
        
        /// <summary>
        /// this method  returns the list of patients
        /// </summary>
        /// <param name="username"></param>
        /// <returns></returns>
        public List<GenericListItem> GetPatientList(string username)
        {
            List<GenericListItem> patients = ipda.GetPatientList(username);
            return patients;
        }

        /// <summary>
        /// Returns the interaction id for a given interaction guid.
        /// </summary>
        /// <param name="interactionGuid">Globally unique id of the interaction.</param>
        /// <returns>DB identity id of the interaction.</returns>
        public int GetInteractionIdByGuid(Guid interactionGuid)
        {
            return ipda.GetInteractionIdByGuid(interactionGuid);
        }

        public void AddInteraction(InteractionData interactionData)
        {
            ipda.AddInteraction(interactionData);
        }

        public void AddInteraction(InteractionData interactionBase, string userName, int companyId)
        {
            ipda.AddInteraction(interactionBase , userName, companyId);
        }
        
        /// <summary>
        /// Determines if EDI data exsits for a given patient
        /// </summary>
        /// <param name="patientGUID"></param>
        /// <returns></returns>
        [Obsolete("This method is replaced by a method GetEDIStatusByGuid that returns an Enumeration value rather then integer")]
        public int GetPatientEDIStatus(Guid patientGUID)
        {
            int EDIstatus = ipda.GetPatientEDIStatus(patientGUID);
            return EDIstatus;
        }

        /// <summary>
        /// Determines if EDI data exsits for a given patient
        /// </summary>
        public EDIJobStatus GetEDIStatusByGuid(Guid patientGUID)
        {
            int EDIstatusInt = ipda.GetPatientEDIStatus(patientGUID);
            EDIJobStatus ediJobStatus = EDIJobStatus.Unspecified;
            // This maps the stored integer status onto EDIJobStatus. The order here must match the
            // values the data layer stores; 0 means Unspecified.
            switch (EDIstatusInt)
            {
                case 0:
                    ediJobStatus = EDIJobStatus.Unspecified;
                    break;
                case 1:
                    ediJobStatus = EDIJobStatus.Active;
                    break;
                case 2:
                    ediJobStatus = EDIJobStatus.Completed;
                    break;
                case 3:
                    ediJobStatus = EDIJobStatus.EncryptionError;
                    break;
                case 4:
                    ediJobStatus = EDIJobStatus.Error;
                    break;
                case 5:
                    ediJobStatus = EDIJobStatus.ImportError;
                    break;
                case 6:
                    ediJobStatus = EDIJobStatus.ManualCSVExportError;
                    break;
                case 7:
                    ediJobStatus = EDIJobStatus.Pending;
                    break;
                case 8:
                    ediJobStatus = EDIJobStatus.Ready;
                    break;
                case 9:
                    ediJobStatus = EDIJobStatus.Running;
                    break;
                case 10:
                    ediJobStatus = EDIJobStatus.Suspending;
                    break;
                case 11:
                    ediJobStatus = EDIJobStatus.Suspended;
                    break;
                // Any stored value outside 0 to 11 throws instead of silently mapping to a
                // default.
                default:
                    throw new EncoreNetException("Invalid EDIJobStatus encountered");
            }

            return ediJobStatus;
        }

        public EDIJobStatus GetEDIStatusByPatientID(int patientID)
        {
            EncoreIdentity identity = Thread.CurrentPrincipal.Identity as EncoreIdentity;
            // The patient is loaded under the current user's name, so the user's access rules
            // apply to this lookup.
            Patient patient = GetPatientDetail(patientID, identity.Name);
            return GetEDIStatusByGuid(patient.AssociatedPerson.GUID);
        }

        public void AddESS(ESSData essData)
        {
            ipda.AddESS(essData);
        }

        public string GetPatientUUIDByPatientId(int patientId)
        {
            EncoreIdentity identity = Thread.CurrentPrincipal.Identity as EncoreIdentity;
            // This returns CompanyPatientId, loaded under the current user's name.
            Patient patient = GetPatientDetail(patientId, identity.Name);
            return patient.CompanyPatientId;
        }

        public int GetPatientIDByInteractionID(int interactionID)
        {
            ITherapyDataAccess tda = (ITherapyDataAccess)DIContext.GetObject("TherapyDataAccess");
            return tda.GetPatientIDByInteraction(interactionID);
        }

        /// <summary>
        /// Searches for patients based on the User's role and preferences.
        /// </summary>
        /// <param name="searchType">Indicates whether this is going to be a Patient or Sleep Lab search.</param>
        /// <param name="thisUser">Person profile of the user.</param>
        /// <param name="page">What page of the data do you want to return.</param>
        /// <param name="pageSize">How many rows do you want to see on the page.</param>
        /// <param name="gridView">Overidden grid view settings.</param>
        /// <param name="culture">Culture used when sorting columns.</param>
        /// <param name="calculatePageCount">Should the data provider calculate the search page totals and return them.</param>
        /// <param name="results">Pass back the number of results in the dataset.</param>
        /// <returns>Collection of PatientSearchResults</returns>
        public List<PatientSearchResults> SearchPatients(PatientSearchType searchType, UserPersonProfile thisUser,
            int page, int pageSize, GridView gridView, int culture, bool calculatePageCount, out int results, IList<String> visibleColumns)
        {
            results = 0;
            // Users in a DME office search internal patients; users in every other office type
            // search external ones. The result count is returned through results, which starts at
            // 0.
            if (thisUser.WhoAmI.PersonsOffice.Type == OfficeTypes.DME)
            {
                return ipda.SearchInternalPatients(searchType, thisUser, page, pageSize, gridView, culture, calculatePageCount, ref results, visibleColumns);
            }

            return ipda.SearchExternalPatients(searchType, thisUser, page, pageSize, gridView, culture, calculatePageCount, ref results, visibleColumns);
        }

        /// <summary>
        /// This Method Checks the database to see if If the Patient's Most Recent Downloaded Machine is in AutoTrial Multi-day mode, and if they have completed all of their trial days.
        /// </summary>
        /// <param name="patientID">Patient to Check</param>
        /// <returns>True if the Patient is stuck in AutoTrial and needs to be set to fixed pressure mode, false if not.</returns>
        public bool IsPatientStuckInAutoIQTrial(int patientID)
        {
            bool isStuckInAutoIQ = false;
            
            IDeviceRxBO devRxBO = (IDeviceRxBO)DIContext.GetObject("DeviceRxBO");

            // Loading populates devRxBO.Data. An ID of 0 or less afterward means the patient has
            // no prescription on file.
            devRxBO.LoadByPatientID(patientID);

            ITherapyDeviceDataAccess therapyDevDAL = (ITherapyDeviceDataAccess)DIContext.GetObject("TherapyDeviceDataAccess");

            if (devRxBO.Data.ID > 0)
            {
                DeviceRxSetting modeSetting;

                // Only the first settings set of the prescription is examined. The mode comparison
                // ignores case, so "autocpap" matches. An AutoTrialDuration of 0, or a missing
                // one, means no trial was prescribed and the method falls through to false.
                if (devRxBO.Data.DeviceRxSettings.Count >= 1 && 
                    devRxBO.Data.DeviceRxSettings[0].ContainsKey("Mode") &&
                    String.Compare(devRxBO.Data.DeviceRxSettings[0]["Mode"].CurrentValue.ToString(), "AutoCPAP", true) == 0 &&
                    devRxBO.Data.DeviceRxSettings[0].TryGetValue("AutoTrialDuration", out modeSetting) && Convert.ToInt32(modeSetting.CurrentValue) != 0)
                {
                    // The serial number comes from the prescription's equipment, not from the last
                    // download.
                    DeviceStatusDataContainer devStatus = therapyDevDAL.GetDeviceStatusBySerialNumber(devRxBO.Data.Equipment.SerialNumber);

                    return IsStuckInAutoTrial(devStatus);
                }
            }
            else
            {
                // With no prescription on file (ID 0 or less), the device from the most recent
                // therapy download is used instead. An empty or null serial number leaves the
                // result false.
                string lastDeviceSN = this.ipda.GetLastTherapyDownloadDeviceSerialNumber(patientID);
                if (!String.IsNullOrEmpty(lastDeviceSN))
                {
                    DeviceStatusDataContainer devStatus = therapyDevDAL.GetDeviceStatusBySerialNumber(lastDeviceSN);
                    return IsStuckInAutoTrial(devStatus);
                }
            }

            // This is reached when the prescription exists but is not an auto-trial, or when no
            // device serial is known.
            return isStuckInAutoIQ;
        }

        private bool IsStuckInAutoTrial(DeviceStatusDataContainer trialStatus)
        {
            // When no device status is found for the serial number, the patient is reported as not
            // stuck.
            if (trialStatus == null)
            {
                return false;
            }

            // A null IsInAutoTrialMode is treated as not in a trial.
            bool mbTrial = trialStatus.IsInAutoTrialMode.HasValue ? trialStatus.IsInAutoTrialMode.GetValueOrDefault() : false;

            // The CPAP-check flag decides on its own whenever the device reports it. Only when it
            // is null do both hour flags count, and then each null counts as false. For example,
            // IsInCPAPCheckMode = null, ContinuousTherapyHoursAchieved = true and
            // MinimumTherapyHoursAchieved = null give false.
            bool therapyHoursReached = trialStatus.IsInCPAPCheckMode ??
                                       ((trialStatus.ContinuousTherapyHoursAchieved ?? false) &&
                                        (trialStatus.MinimumTherapyHoursAchieved ?? false)); 

            // Both day counts must be present, and the used days must have reached the issued
            // days. For example, 7 used of 7 issued passes this check, while 6 of 7 returns false.
            // If either count is null, the result is false.
            if (trialStatus.AutoTrialRxDaysUsed != null &&
                trialStatus.AutoTrialRxDaysIssued.HasValue &&
                trialStatus.AutoTrialRxDaysUsed >= trialStatus.AutoTrialRxDaysIssued)
            {
                // With all trial days used, the patient is stuck only if the device still reports
                // auto-trial mode and the hours condition above is not met.
                return mbTrial && !therapyHoursReached;
            }

            return false;
        }

        /// <summary>
        /// This Method Checks the database to see if If the Patient's Most Recent Downloaded Machine is in AutoTrial Multi-day mode, and if they have completed all of their trial days.
        /// </summary>
        /// <param name="patientID">Patient to Check</param>
        public void GetPatientTrialStatuses(int patientID, out bool stuckInAutoIQTrial, out DateTime bilevelTrialEndDate)
        {
            // The stuck flag comes from the prescription and device status. The bi-level end date
            // is read separately per patient, so the two values can come from different sources.
            stuckInAutoIQTrial = IsPatientStuckInAutoIQTrial(patientID);

            ITherapyDeviceDataAccess therapyDevDAL = (ITherapyDeviceDataAccess)DIContext.GetObject("TherapyDeviceDataAccess");

            bilevelTrialEndDate = therapyDevDAL.GetBiLevelTrialExpirationByPatient(patientID);
        }

        public bool IsPatatientBiLevelTrialCandidate(int patientID)
        {
            bool biLevelTrialCandiadate = ipda.CandidateForBiLevelTrial(patientID);
            return biLevelTrialCandiadate;
        }

        public PatientActiveData GetPatientActivationInteraction(int interactionID)
        {
            return ipda.GetPatientActivationInteraction(interactionID);
        }

        public PatientInactiveData GetPatientDeActivationInteraction(int interactionID)
        {
            return ipda.GetPatientDeActivationInteraction(interactionID);
        }

        public void GetQuestionnaireResponsesByInteraction(int interactionID, out List<CustomQuestion> questions, out CustomQuestionnaireInteractionData questionnaireInteractionInfo)
        {
            ipda.GetQuestionnaireResponsesByInteraction(interactionID, out questions, out questionnaireInteractionInfo);
        }

        public List<CustomQuestion> GetQuestionnaireQuestionsAndTemplateInfo(int questionnaireTemplateID, out string templateName, out int templateVersion)
        {
            return ipda.GetQuestionnaireQuestionsAndTemplateInfo(questionnaireTemplateID, out templateName, out templateVersion);
        }

        public CustomQuestionnaireSaveStatus SaveQuestionnaireResponses(int questionnaireTemplateID, int patientID, IList<CustomQuestion> questions, DateTime utcQuestionnaireStartDateTime)
        {
            return ipda.SaveQuestionnaireResponses(questionnaireTemplateID, patientID, questions, utcQuestionnaireStartDateTime);
        }

        public IList<PatientGroup> GetPatientGroupSearchResults(string filterValue, int page, int resultsPerPage, string orderBy, string sortOrder, out int pageCount)
        {
            //Get the logged in UserId
            EncoreIdentity currentIdentity = Thread.CurrentPrincipal.Identity as EncoreIdentity;

            // Groups are searched only within the current user's company.
            IList<PatientGroup> patientGroups = ipda.GetPatientGroupSearchResults(currentIdentity.CompanyId, filterValue, page, resultsPerPage, orderBy, sortOrder, out pageCount);

            return patientGroups;
        }

        public bool GetPatientsByDeviceSerialNumber(string deviceSerialNumber, out List<PatientInfo> patientInfo)
        {
            // get the logged in username
            EncoreIdentity currentIdentity = Thread.CurrentPrincipal.Identity as EncoreIdentity;

            // The search runs under the current user's name.
            return ipda.GetPatientByDeviceSerialNumber(deviceSerialNumber, currentIdentity.Name, out patientInfo);
        }

		/// <summary>
		/// This variant loads the prescription through DeviceRxDataAccess rather than the
		/// IDeviceRxBO, and disposes the data access right after the load. The trial rules are
		/// otherwise the same as IsPatientStuckInAutoIQTrial.
		/// </summary>
		public bool IsPatientStuckInAutoTrial(int patientID)
        {
            DeviceRxData deviceRx;
            using (DeviceRxDataAccess deviceRxDataAccess = new DeviceRxDataAccess())
            {
                deviceRx = deviceRxDataAccess.LoadByPatientID(patientID);
            }


            ITherapyDeviceDataAccess therapyDevDAL = (ITherapyDeviceDataAccess)DIContext.GetObject("TherapyDeviceDataAccess");
            DeviceStatusDataContainer devStatus = null;

            if (deviceRx.ID > 0)
            {
                DeviceRxSetting modeSetting;

                if (deviceRx.DeviceRxSettings.Count >= 1 &&
                    deviceRx.DeviceRxSettings[0].ContainsKey("Mode") &&
                    String.Compare(deviceRx.DeviceRxSettings[0]["Mode"].CurrentValue.ToString(), "AutoCPAP", true) == 0 &&
                    deviceRx.DeviceRxSettings[0].TryGetValue("AutoTrialDuration", out modeSetting) && Convert.ToInt32(modeSetting.CurrentValue) != 0)
                {
                    //only when Equipment and Serial Number are not null, call BO to get Device Status
                    string serialNumber = deviceRx.Equipment != null ? deviceRx.Equipment.SerialNumber : String.Empty;
                    if (!String.IsNullOrEmpty(serialNumber))
                    {
                        devStatus = therapyDevDAL.GetDeviceStatusBySerialNumber(serialNumber);
                    }

                    return IsStuckInAutoTrial(devStatus);
                }
            }

            else
            {
                string lastDeviceSN = this.ipda.GetLastTherapyDownloadDeviceSerialNumber(patientID);
                if (!String.IsNullOrEmpty(lastDeviceSN))
                {
                    devStatus = therapyDevDAL.GetDeviceStatusBySerialNumber(lastDeviceSN);
                    return IsStuckInAutoTrial(devStatus);
                }
            }

            return false;
        }
        
        /// <summary>
        /// Publish Patient status changed event.
        /// </summary>
        /// <param name="patientID"></param>
        private static void PublishPatientActivationStatusChangedEvent(int patientID)
        {
            //Get PatientGUID
            try
            {
                // The GUID is looked up through the shared instance because this method is static.
                // A lookup failure is logged like a publish failure.
                Guid patientGuid = patientFacade.GetPatientGUIDByID(patientID);
                //Create PatientActivationStatusChangedEvent
                PatientActivationStatusChangedEvent patientActivationStatusChangedEvent = new PatientActivationStatusChangedEvent(patientGuid);
                //Publish the event.
                _publisher.Publish(patientActivationStatusChangedEvent);
            }
            catch (System.Exception exception)
            {
                // The exception is logged and swallowed, so callers never see publishing errors.
                Log.LogError("An error encountered while publishing PatientActivationStatusChangedEvent. The patient id was : "
                + patientID, exception, typeof (PatientFacade));
            }
        }        
    }
}
