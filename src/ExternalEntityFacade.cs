/*
 * Gives callers one shared entry point to external-entity data: cross-company authorizations and
 * their access levels, registered physician and sleep lab mappings, and searches over external
 * companies and offices. The instance is built once by the static field initializer, which
 * resolves the data access object from the dependency-injection context, and Factory just returns
 * it. Nearly every method forwards its arguments to that data access object. Only the company
 * search adds logic here, keeping companies whose account wizard is completed and, in one
 * overload, only the requested types.
 */
using System;
using System.Collections.Generic;
using Encore.DAL.Interface;
using Encore.BL.Validation.Interface;
using Encore.Exception;
using Encore.DataContainers;
using Encore.DI;
using Encore.Exception.DI;
using Encore.Logger;
using Encore.Utilities.Interface;
using Encore.Utilities;
using Encore.DataContainers.People;
using Encore.DataContainers.BusinessUnits;
using System.Web.UI.WebControls;
using System.Web;
using Encore.DataContainers.CoreServices;
using System.Web.Mail;
using Encore.Features;
using Encore.BL.Infrastructure.EncoreFeatures;
using Encore.DAL.Interface.CoreServices;
using System.Linq;

namespace Encore.BL
{
    public class ExternalEntityFacade
    {
        /// <summary>
        /// Set once in the constructor and never reassigned.
        /// </summary>
        IExternalEntityDataAccess eeda;

        /// <summary>
        /// Created when the type initializes. If the constructor throws, the DataAccessException
        /// reaches callers wrapped in a TypeInitializationException, and the type stays unusable
        /// for the rest of the application domain.
        /// </summary>
        static ExternalEntityFacade eef = new ExternalEntityFacade();

        private ExternalEntityFacade()
        {
            try
            {
                eeda = (IExternalEntityDataAccess)DIContext.GetObject("ExternalEntityDataAccess");
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("ExternalEntityFacade::Factory could not connect to database", e);
            }
        }

        /// <summary>
        /// Never builds a new object, so every caller shares eef and its data access object.
        /// </summary>
        public static ExternalEntityFacade Factory()
        {
            return eef;
        }

        public void DeleteCompanyAuthorization(Guid companyGuid, Guid officeGuid)
        {
            eeda.DeleteCompanyAuthorization(companyGuid, officeGuid);
        }

        public void DeleteRegisteredPhysicianMapping(int physicianId)
        {
            eeda.DeleteRegisteredPhysicianMapping(physicianId);
        }

        public void DeleteRegisteredSleepLabMapping(int sleeplabId)
        {
            eeda.DeleteRegisteredSleepLabMapping(sleeplabId);
        }

        public int GetExternalCompanyIdByGuid(Guid companyGuid)
        {
            return eeda.GetExternalCompanyIdByGuid(companyGuid);
        }

        /// <summary>
        /// Filters the data layer's matches and keeps their original order. For example, three
        /// matches with only one having AccountWizardCompleted set give a one-item list. An empty
        /// result gives an empty list, never null.
        /// </summary>
        public IList<CompanySearchResult> GetExternalCompanies(string searchText)
        {
            IList<CompanySearchResult> companies = new List<CompanySearchResult>();
            IList<CompanySearchResult> localResults = eeda.GetExternalCompanies(searchText);

            foreach (CompanySearchResult companyResult in localResults)
            {
                if (companyResult.Company.AccountWizardCompleted)
                {
                    companies.Add(companyResult);
                }
            }

            return companies;
        }

        /// <summary>
        /// Filters the wizard-completed results further to the listed company types; an empty type
        /// list returns nothing, and a null list throws once any company is found.
        /// </summary>
        public IList<CompanySearchResult> GetExternalCompanies(string searchText, IList<CompanyTypes> companyTypes)
        { 
            //Get Companies
            IList<CompanySearchResult> ItemList = this.GetExternalCompanies(searchText);

            IList<CompanySearchResult> returnList = new List<CompanySearchResult>();
            foreach (CompanySearchResult item in ItemList)
            {
                // Contains compares enum values, so a company is kept when its type appears
                // anywhere in companyTypes. Duplicates in companyTypes change nothing.
                if(companyTypes.Contains(item.Company.Type))
                    returnList.Add(item);
            }

            return returnList;
        }       

        /// <summary>
        /// Takes numeric IDs, while the matching delete and update calls identify the authorization
        /// by company and office Guid.
        /// </summary>
        public void InsertCompanyAuthorization(int authorizedCompanyId, int authorizedOfficeId, int accessLevelId)
        {
            eeda.InsertCompanyAuthorization(authorizedCompanyId, authorizedOfficeId, accessLevelId);
        }

        public void InsertRegisteredPhysicianMapping(int physicianId)
        {
            eeda.InsertRegisteredPhysicianMapping(physicianId);
        }

        public void InsertRegisteredSleepLabMapping(int sleeplabId)
        {
            eeda.InsertRegisteredSleepLabMapping(sleeplabId);
        }

        #region Offices

        public List<Office> GetExternalOfficesByFilter(OfficeTypes officeType, OfficeSearchType searchType, string searchText)
        {
            return eeda.GetExternalOfficesByFilter(officeType, searchType, searchText);
        }

        #endregion Offices

        public void UpdateAuthorizationAccessLevel(Guid companyGuid, Guid officeGuid, int accessLevel)
        {
            eeda.UpdateAuthorizationAccessLevel(companyGuid, officeGuid, accessLevel);
        }

        public IList<Physician> GetExternalRegisteredPhysicians(int companyId)
        {
            IList<Physician> ItemList = eeda.GetExternalRegisteredPhysicians(companyId);

            return ItemList;
        }

        public AuthorizationSearchResult SearchAuthorizedCompanies(string searchText)
        {
            return eeda.SearchActiveAuthorizations(searchText);
        }

        /// <summary>
        /// The sort field, direction and record range go to the data layer unchanged, with no
        /// bounds checked here.
        /// </summary>
        public AuthorizationSearchResult SearchAuthorizedCompanies(string searchText, string orderbyField, SortDirection sortDirection, int recordStart, int recordEnd)
        {
            return eeda.SearchActiveAuthorizations(searchText, orderbyField, sortDirection, recordStart, recordEnd);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "officeId")]
        public AuthorizationSearchResult SearchAuthorizedCompanies(int officeId, string searchText)
        {
            return eeda.SearchActiveAuthorizations(searchText);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "officeId")]
        public AuthorizationSearchResult SearchAuthorizedCompanies(int officeId, string searchText, string orderbyField, SortDirection sortDirection, int recordStart, int recordEnd)
        {
            return eeda.SearchActiveAuthorizations(searchText, orderbyField, sortDirection, recordStart, recordEnd);
        }
    }
}
