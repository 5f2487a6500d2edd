using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Encore.DAL.Interface;
using Encore.DataContainers;
using Encore.Exception;
using Encore.DI;

namespace Encore.BL
{
    /// <summary>
    /// The ListFacade class provides access to commonly used list definitions
    /// for populating dropdown controls in the web application.
    /// </summary>
    public class ListFacade
    {
        /// <summary>
        /// The internal reference to the data acccess layer for retreiving the list data.
        /// </summary>
        private IListDataAccess lda;
        /// <summary>
        /// The internal reference to the data access layer for retreiving user data.
        /// </summary>
        private IUserDataAccess uda;

        /// <summary>
        /// The factory is the only external creational entry point for the ListFacade instance.
        /// </summary>
        /// <returns>An initialized ListFacade instance.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage(
        "Microsoft.Globalization",
        "CA1303:DoNotPassLiteralsAsLocalizedParameters",
        MessageId = "Encore.Exception.DataAccessException.#ctor(System.String,System.Exception)")]
        public static ListFacade Factory()
        {
            // Any failure while resolving either data access object is rethrown as a
            // DataAccessException, so callers never receive a null or half-built facade.
            ListFacade facade = null;
            try
            {
                // Both objects are looked up by name in the DI context, so the configured names
                // must match these strings exactly.
                IListDataAccess tlda = (IListDataAccess)DIContext.GetObject("ListDataAccess");
                IUserDataAccess tuda = (IUserDataAccess)DIContext.GetObject("UserDataAccess");
                facade = new ListFacade(tlda, tuda);
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("ListFacade::Factory could not connect to database", ex);
            }
            return facade;
        }

        /// <summary>
        /// Constructs the ListFacade instance with the given data access object.
        /// </summary>
        /// <param name="lda">An IListDataAccess instance for data access.</param>
        /// <param name="uda">An IUserDataAccess instance for listing patient groups.</param>
        private ListFacade(IListDataAccess lda, IUserDataAccess uda)
        {
            this.lda = lda;
            this.uda = uda;
        }

        /// <summary>
        /// Retrieves the list of contact types from the database.
        /// </summary>
        /// <returns>An IList of GenericListItem objects containing contact type
        /// data.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design",
            "CA1024:UsePropertiesWhereAppropriate")]
        public IList<GenericListItem> GetContactTypeList()
        {
            return lda.GetContactTypeList();
        }

        /// <summary>
        /// Retrieves the list of contact reasons from the database.
        /// </summary>
        /// <returns>An IList of GenericListItem objects containing contact reason
        /// data.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design",
            "CA1024:UsePropertiesWhereAppropriate")]
        public IList<GenericListItem> GetContactReasonList()
        {
            return lda.GetContactReasonList();
        }

        /// <summary>
        /// Retrieves the list of insurance providers from the database.
        /// </summary>
        /// <returns>An IList of GenericListItem objects containing patient 
        /// insurance related entities.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design",
            "CA1024:UsePropertiesWhereAppropriate")]
        public IList<GenericListItem> GetInsuranceProviders()
        {
            return lda.GetInsuranceProviders();
        }

        /// <summary>
        /// Retrieves the list of available physicians associated with given company
        /// </summary>
        /// <param name="username"> Username </param>
        /// <returns>An IList of available physicians.</returns>
        public IList<Encore.DataContainers.People.Physician> GetAllPhysiciansForCompanyList(String username)
        {
            IList<Encore.DataContainers.People.Physician> list = lda.GetAllPhysiciansForCompanyList(username);
            return list;
        }

        /// <summary>
        /// get physician list with company name
        /// </summary>
        /// <param name="username">username</param>
        /// <returns>physician list with company name</returns>
        public List<GenericListItem> GetAllPhysicianNamesWithCompanyForCompanyList(string username)
        {
            List<GenericListItem> list = new List<GenericListItem>();
            String displayName = string.Empty, companyName = string.Empty, officeName = string.Empty, personName = string.Empty;

            // Each physician becomes one dropdown entry whose label prefers the company name, then
            // the group practice name, then the bare person name.
            foreach (Encore.DataContainers.People.Physician physician in lda.GetAllPhysiciansForCompanyList(username))
            {
                displayName = string.Empty;
                // This walks the person, office and parent company chain without null checks, so
                // every physician returned must have all of them populated.
                companyName = physician.AssociatedPerson.PersonsOffice.ParentCompany.Name;
                officeName = physician.GroupPractice.Name;
                personName = physician.AssociatedPerson.LastName + ", " + physician.AssociatedPerson.FirstName;
                // An empty company name falls through to the practice name. For example, company
                // "CompanyA" with person Smith, Ann gives "CompanyA - Smith, Ann".
                if (!string.IsNullOrEmpty(companyName))
                {
                    displayName = companyName + " - " + personName;
                }
                else if (!string.IsNullOrEmpty(officeName) && officeName != "NA")
                {
                    displayName = officeName + " - " + personName;
                }
                else
                {
                    displayName = personName;
                }
                // The item id is the associated person's id, not a physician record id, so a
                // selection from this list identifies the person.
                list.Add(new GenericListItem(physician.AssociatedPerson.Id, displayName));
                companyName = string.Empty;
                officeName = string.Empty;
                personName = string.Empty;
            }
            // Sorting is by the built label, so entries group by company or practice before
            // surname. Identical labels are kept as separate entries.
            list.Sort(delegate(GenericListItem item1, GenericListItem item2) {
                return item1.DataValue.CompareTo(item2.DataValue);
            }); 
            return list;
        }

        /// <summary>
        /// Retrieves the list of available clinicians from the database.
        /// </summary>
        /// <returns>An IList of available clinicians.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design",
            "CA1024:UsePropertiesWhereAppropriate")]
        public IList<GenericListItem> GetClinicians()
        {
            return lda.GetClinicians();
        }

        /// <summary>
        /// Retrieves the list of available DME clinicians from the database.
        /// </summary>
        /// <returns>An IList of available DME clinicians.</returns>
        public IList<Encore.DataContainers.People.UserPersonProfile> GetDMEClinicians()
        {
            Encore.BL.Security.UserFacade uf;
            // A new UserFacade is created on every call, and only active users holding the DME
            // clinician role in DME offices are returned.
            uf = Encore.BL.Security.UserFacade.Factory();
            IList<Encore.DataContainers.People.UserPersonProfile> list = uf.GetUsersByRole(EncoreRoleType.DMEClinician, OfficeTypes.DME, Encore.DataContainers.UserStatus.Active);
            return list;
        }

        /// <summary>
        /// Retrieves the list of available DME clinicians from the database.
        /// </summary>
        /// <returns>An IList of available DME clinicians.</returns>
        public IList<GenericListItem> GetDMEClinicians(String fullNameTemplate)
        {
            Encore.BL.Security.UserFacade uf;
            uf = Encore.BL.Security.UserFacade.Factory();
            IList<Encore.DataContainers.People.UserPersonProfile> list = uf.GetUsersByRole(EncoreRoleType.DMEClinician, OfficeTypes.DME, Encore.DataContainers.UserStatus.Active);
            IList<GenericListItem> dmeCliniciansList = new List<GenericListItem>();
            GenericListItem dmeClinicianItem;
            // Each user becomes one item: the id comes from the person record and the text is the
            // full name formatted with the caller's template.
            foreach (Encore.DataContainers.People.UserPersonProfile userPerson in list)
            {
                dmeClinicianItem = new GenericListItem();
                dmeClinicianItem.DataID = userPerson.WhoAmI.Id;
                dmeClinicianItem.DataValue = userPerson.WhoAmI.GetFullName(fullNameTemplate);
                dmeCliniciansList.Add(dmeClinicianItem);
            }
            return dmeCliniciansList;
        }

        /// <summary>
        /// Retrieves the list of available DME clinicians from the database.
        /// </summary>
        /// <returns>An IList of available DME clinicians.</returns>
        public IList<GenericListItem> GetDMEClinicians(int officeId,String fullNameTemplate)
        {
            OfficeFacade officeFacade;
            officeFacade = OfficeFacade.Factory();
            // Unlike the overload above, this one filters by the given office rather than by
            // office type, and passes no user status.
            IList<Encore.DataContainers.People.UserPersonProfile> list =
                officeFacade.GetUsersByOffice(officeId, EncoreRoleType.DMEClinician);
            IList<GenericListItem> dmeCliniciansList = new List<GenericListItem>();
            GenericListItem dmeClinicianItem;
            foreach (Encore.DataContainers.People.UserPersonProfile userPerson in list)
            {
                dmeClinicianItem = new GenericListItem();
                dmeClinicianItem.DataID = userPerson.WhoAmI.Id;
                dmeClinicianItem.DataValue = userPerson.WhoAmI.GetFullName(fullNameTemplate);
                dmeCliniciansList.Add(dmeClinicianItem);
            }
            return dmeCliniciansList;
        }

        /// <summary>
        /// Retrieves the list of available sleep labs from the database.
        /// </summary>
        /// <returns>An IList of available sleep labs.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design",
            "CA1024:UsePropertiesWhereAppropriate")]
        public List<GenericListItem> GetSleepLabs()
        {
            return lda.GetSleepLabs();
        }

        /// <summary>
        /// Retrieves the list of available sleep labs from the database with company name.
        /// </summary>
        /// <returns>An List of available sleep labs.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design",
            "CA1024:UsePropertiesWhereAppropriate")]
        public List<GenericListItem> GetSleepLabsWithCompany()
        {
            List<GenericListItem> list = new List<GenericListItem>();
            String displayName = string.Empty, companyName = string.Empty, officeName = string.Empty;

            // The same label rule as the physician list applies here, minus the practice fallback.
            // For example, "CompanyA - North Lab", or "North Lab" when the company name is empty.
            foreach (Encore.DataContainers.BusinessUnits.Office office in lda.GetCompleteSleepLabs())
            {
                displayName = string.Empty;
                // Every office must have a parent company, because its Name is read without a null
                // check.
                companyName = office.ParentCompany.Name;
                officeName = office.Name;
                if (!string.IsNullOrEmpty(companyName))
                {
                    displayName = companyName + " - " + officeName;
                }
                else
                {
                    displayName = officeName;
                }
                list.Add(new GenericListItem(office.Id, displayName));
            }
            // Labs are ordered by their displayed label, so labs from the same company sit
            // together.
            list.Sort(delegate (GenericListItem item1, GenericListItem item2) {
                return item1.DataValue.CompareTo(item2.DataValue);
            }); 
            return list;
        }

        /// <summary>
        /// Retrieves the list of available physicians from the database.
        /// </summary>
        /// <returns>An IList of available physicians.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design",
            "CA1024:UsePropertiesWhereAppropriate")]
        public IList<GenericListItem> GetPhysicians()
        {
            return lda.GetPhysicians();
        }

        /// <summary>
        /// Retrieves the list of available physicians from the database.
        /// </summary>
        /// <param name="companyId">Company Id</param>
        /// <returns>An IList of available physicians.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design",
            "CA1024:UsePropertiesWhereAppropriate")]
        public IList<GenericListItem> GetPhysicians(int companyId)
        {
            return lda.GetPhysicians(companyId);
        }

        /// <summary>
        /// Retrieves the list of available gender options from the database.
        /// </summary>
        /// <returns>An IList of available gender options.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design",
            "CA1024:UsePropertiesWhereAppropriate")]
        public IList<GenericListItem> GetGenderList()
        {
            return lda.GetGenderList();
        }

        /// <summary>
        /// Retrieves the list of available marital status options from the database.
        /// </summary>
        /// <returns>An IList of available marital status options.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design",
            "CA1024:UsePropertiesWhereAppropriate")]
        public IList<GenericListItem> GetMaritalStatusList()
        {
            return lda.GetMaritalStatusList();
        }

        /// <summary>
        /// gets patient list by user.
        /// </summary>
        /// <param name="uid">UserId</param>
        /// <returns>patient list by user.</returns>
        public IList<GenericListItem> GetPatientsByUser(int uid)
        {
            return lda.GetPatientsByUser(uid);
        }

        /// <summary>
        /// Retrieves the list of  comlete physician details from the database.
        /// </summary>
        /// <returns>An  comlete physician details.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design",
            "CA1024:UsePropertiesWhereAppropriate")]
        public List<Encore.DataContainers.People.Physician> GetCompletePhysicians()
        {
            return lda.GetCompletePhysicians();
        }

        /// <summary>
        /// Retrieves the list of complete sleep lab information from the database.
        /// </summary>
        /// <returns>A list of sleep lab offices with complete settings information.</returns>
        public List<Encore.DataContainers.BusinessUnits.Office> GetCompleteSleepLabs()
        {
            return lda.GetCompleteSleepLabs();
        }

        /// <summary>
        /// Retrieves the list of patients groupings from the database.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design",
            "CA1024:UsePropertiesWhereAppropriate")]
        public IList<PatientGroup> GetPatientGroupingsByCompany()
        {
            // The current thread principal must carry an EncoreIdentity. Otherwise the "as" cast
            // yields null and reading CompanyId throws.
            Encore.DataContainers.Security.EncoreIdentity identity = Thread.CurrentPrincipal.Identity as Encore.DataContainers.Security.EncoreIdentity;

            // Groups come from the user data access object and are scoped to the caller's company,
            // so different users see different lists.
            return uda.GetPatientGroupsByCompany(identity.CompanyId);

        }

        /// <summary>
        /// Gets List of Reminder Groups for populating drop downs.
        /// </summary>
        public IList<Encore.DataContainers.Communications.ReminderGroup> GetReminderGroupsByCompany()
        {
            // This has the same precondition as above: the company comes from the thread
            // principal's EncoreIdentity.
            Encore.DataContainers.Security.EncoreIdentity identity = Thread.CurrentPrincipal.Identity as Encore.DataContainers.Security.EncoreIdentity;
            return lda.GetReminderGroupsByCompany(identity.CompanyId);
        }
    }
}
