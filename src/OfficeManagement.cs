/*
 * Business logic for offices: it reads, adds, updates and removes offices, their logos, users and
 * identifiers by delegating to an office data-access object resolved through DIContext. Most
 * methods pass straight through, while the rest build brief views of offices and users, filter by
 * registered state or role, and reject duplicate office names before writing. Every user lookup is
 * narrowed by a rule expression fetched from security data access under the InteractiveLogin key,
 * which the data layer applies together with office and status. AddDMEOffice alone wraps its
 * writes in a DAL transaction: name and external-ID checks, validation, office insert, settings
 * save and logo, all undone together on failure.
 */
using System;
using System.Collections.Generic;
using Encore.DataContainers;
using Encore.DAL.Interface;
using Encore.DataContainers.People;
using Encore.Exception;
using Encore.DI;
using Encore.DataContainers.BusinessUnits;
using Encore.SqlServer.Contract;
using System.Reflection;
using Encore.Utilities;
using Encore.BL.Validation.Interface;
using Encore.Logger;
using Encore.BL.Infrastructure;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using Encore.DataContainers.Entity;
using Encore.DataContainers.Settings;
using Encore.Exception.Sql;
using System.Threading;
using Encore.DataContainers.Security;

namespace Encore.BL
{
    public class OfficeManagement
    {
        /// <summary>
        /// Key under which security data access holds the rule expression that each user lookup in
        /// this class hands to the office data layer.
        /// </summary>
        private const string INTERACTIVERULE = "InteractiveLogin";

        /// <summary>
        /// Resolved once per instance, as each OfficeManagement is constructed; an object
        /// registered under this name that does not implement IOfficeDataAccess makes construction
        /// throw an InvalidCastException.
        /// </summary>
        IOfficeDataAccess _ioda = (IOfficeDataAccess)DIContext.GetObject("OfficeDataAccess");
        
        /// <summary>
        /// Validator run by AddDMEOffice, AddOffice and UpdateOffice before anything is written.
        /// </summary>
        IOfficeDetailValidator _officeDetailV = (IOfficeDetailValidator)DIContext.GetObject("OfficeDetailValidator");


        /// <summary>
        /// Loads every office of the company, narrows the list by registered state unless the
        /// filter is UNFILTERED, and turns each office into a brief with its active-user count;
        /// both branches end in PopulateOfficeBriefs.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        public List<OfficeBrief> GetOfficeBriefs(int companyId, OfficeStateFilter filter)
        {
            List<Office> offices = _ioda.GetAllOffices(companyId);
            
            List<OfficeBrief> briefs;

            if(filter == OfficeStateFilter.UNFILTERED)
		    {
                briefs = PopulateOfficeBriefs(offices);
		    }
            else
            {
                List<Office> filteredOffices = FilterOfficesByState(offices, filter);
                briefs = PopulateOfficeBriefs(filteredOffices);
            }
            return briefs;
        }

        /// <summary>
        /// Builds one brief per office in input order, so an empty list gives an empty result. Each
        /// office costs its own user query and its own rule lookup, so the count covers active
        /// users passing the InteractiveLogin rule and is stored as a string.
        /// </summary>
        private List<OfficeBrief> PopulateOfficeBriefs(List<Office> offices)
        {
            List<OfficeBrief> briefs = new List<OfficeBrief>();
            OfficeBrief brief;
            IList<UserPersonProfile> users;
            foreach (Office office in offices)
            {
                brief = new OfficeBrief();
                brief.OfficeId = office.Id;
                brief.OfficeName = office.Name;

                users = GetUsersByOffice(office.Id, UserStatus.ACTIVE);
                brief.QuantityOfficeUsers = users.Count.ToString();

                briefs.Add(brief);
            }
            return briefs;
        }

        /// <summary>
        /// Always returns a new list, never the input: REGISTERED keeps offices whose IsRegistered
        /// is true, COMPUTERIZED keeps those whose IsRegistered is false, and UNFILTERED or any
        /// other value copies them all. For example, offices flagged true, false, true give two
        /// under REGISTERED and one under COMPUTERIZED.
        /// </summary>
        private List<Office> FilterOfficesByState(List<Office> offices, OfficeStateFilter filter)
        {
            List<Office> officeTempList = null;

            switch(filter)
            {
                case OfficeStateFilter.REGISTERED:
                    officeTempList = new List<Office>();
                    foreach (Office office in offices)
                    {
                        if (office.IsRegistered)
                        {
                            officeTempList.Add(office);
                        }
                    }
                    break;
                case OfficeStateFilter.COMPUTERIZED:
                    officeTempList = new List<Office>();
                    foreach (Office office in offices)
                    {
                        if (!office.IsRegistered)
                        {
                            officeTempList.Add(office);
                        }
                    }
                    break;
                case OfficeStateFilter.UNFILTERED:
                default:
                    officeTempList = new List<Office>(offices);          
                    break;
            }

            if (officeTempList == null)
            {
                officeTempList = new List<Office>();
            }

            return officeTempList;
        }

        /// <summary>
        /// Asks the data layer for users of any status (UserStatus.ANY) that pass the
        /// interactive-login rule, then keeps those for which IsA reports the requested role, so
        /// users with that role are returned whatever their status.
        /// </summary>
        public IList<UserPersonProfile> GetUsersByOffice(int officeId, EncoreRoleType roleTypeFilter)
        {
            // Get only those users who should be able to log into the Office Manager interface, which are physicians, 
            // pulmonologists, Office Staff, and Office Administrators.	
            ISecurityDataAccess securityDataAccess = (ISecurityDataAccess)DIContext.GetObject("SecurityDataAccess");
            string specificationExpression = securityDataAccess.GetRuleExpression(INTERACTIVERULE);

            IList<UserPersonProfile> users = this._ioda.GetUsersByOffice(officeId, UserStatus.ANY, specificationExpression);

            // Filter down to users with only the requested role.
            IList<UserPersonProfile> filteredUsers = new List<UserPersonProfile>();
            foreach (UserPersonProfile user in users)
            {
                if (user.WhoAmI.IsA(roleTypeFilter))
                {
                    filteredUsers.Add(user);
                }
            }

            return filteredUsers;
        }

        /// <summary>
        /// Unlike the role overload, status filtering is done by the data layer and its list is
        /// returned unchanged.
        /// </summary>
        public IList<UserPersonProfile> GetUsersByOffice(int officeId, UserStatus userStatus)
        {
            // Get only those users who should be able to log into the Office Manager interface, which are physicians, 
            // pulmonologists, Office Staff, and Office Administrators.	
            ISecurityDataAccess securityDataAccess = (ISecurityDataAccess)DIContext.GetObject("SecurityDataAccess");
            string specificationExpression = securityDataAccess.GetRuleExpression(INTERACTIVERULE);

            IList<UserPersonProfile> users = this._ioda.GetUsersByOffice(officeId, userStatus, specificationExpression);
            return users;
        }

        public Office GetOfficeInfo(int officeId)
        {
            Office office = this._ioda.GetOfficeInfo(officeId);
            return office;
        }


		/// <summary>
		/// Add a DME office to the database, together with its settings and logo
		/// </summary>
		/// <param name="officeDetail"></param>
		/// <param name="officeId"></param>
		/// <returns>The validation results</returns>
		public ValidationResults AddDMEOffice(OfficeDetail officeDetail, EntitySettings officeSettings, byte[] officeLogo, out int officeId)
		{
			// Stays 0 unless the insert runs, so a caller can tell from officeId whether an office
			// was created.
			officeId = 0;
			ValidationResults results = new ValidationResults();
			// Settings results are merged into results after the save, so the returned object
			// carries both sets.
			ValidationResults settingsResults = new ValidationResults();

            // defensive coding - exit if office name already exists          
            int tempOfficeId = this._ioda.GetOfficeIdByName(officeDetail.CompanyId, officeDetail.OfficeName);
            // A name or external-ID clash returns results without opening a transaction; the
            // external-ID check runs only when the name is free and an ID is supplied.
            bool isValidOfficeName = true;
            if (tempOfficeId != 0)
            {
                isValidOfficeName = false;
                results.AddResult( new ValidationResult( "errOfficeNameExists", officeDetail.OfficeName, "errOfficeNameExists", null, null ) );
            }
            if ( isValidOfficeName && !string.IsNullOrEmpty( officeDetail.ExternalID ) )
            {
                // The company for the external-ID check comes from the current thread principal,
                // while the name check above uses officeDetail.CompanyId.
                EncorePrincipal encorePrincipal = Thread.CurrentPrincipal as EncorePrincipal;
                bool isOfficeExternalIDUnique = this.IsOfficeExternalIDUnique( officeDetail.ExternalID, OfficeTypes.DME, encorePrincipal.EncoreIdentity.CompanyId );
                if ( !isOfficeExternalIDUnique )
                {
                    isValidOfficeName = false;
                    results.AddResult( new ValidationResult( "errOfficeExternalIDExists", officeDetail.OfficeName, "errOfficeExternalIDExists", null, null ) );
                }
            }

            if ( isValidOfficeName )
            {
                // One DAL transaction spans the insert, the settings save and the logo write, so a
                // failure in any of them undoes all three.
                IDALTransaction transaction = (IDALTransaction)DIContext.GetObject( "DALTransaction" );
                transaction.BeginTransaction();
                try
                {
                    // Replaces results with the validator's own; nothing is lost, because this
                    // block runs only when both uniqueness checks added no result.
                    results = this._officeDetailV.Validate( officeDetail );
                    if ( results.IsValid )
                    {
                        officeId = this._ioda.AddOffice( officeDetail );
                    }
                    else
                    {
                        // Nothing has been written yet: end the transaction and hand back the
                        // validation results, as the name and external ID checks do.
                        transaction.RollbackTransaction();
                        return results;
                    }

                    // Set up settings with the proper entity ID for the office settings
                    foreach ( EntitySetting setting in officeSettings )
                    {
                        // Company-level settings keep their entity ID; only office-level ones get
                        // the new office ID, which is why this loop must follow the insert.
                        if ( setting.Level == EntityHierarchyLevel.Office ) // only set the Office level entityId,(not company) //
                        {
                            setting.SetEntityId( officeId );
                        }
                    }

                    // Now save the settings 
                    AppConfigFacade facade = AppConfigFacade.Factory();
                    settingsResults = facade.SaveEntitySettings( officeSettings );
                    // Merging keeps settings errors visible alongside any from the office detail
                    // validation.
                    results.AddAllResults( settingsResults );

                    // Throws when the saved settings failed, so the catch below rolls back the
                    // inserted office row and any settings already written. Callers see an
                    // exception here rather than the returned results.
                    if ( !( settingsResults.IsValid ) || ( !( results.IsValid ) ) )
                    {
                        EncoreNetException encoreNetException = new EncoreNetException( "The office details and/or organization settings did not pass validation when adding a new DME office", MethodBase.GetCurrentMethod().DeclaringType );
                        throw encoreNetException;
                    }

                    // Set the office logo, if we have one.
                    if ( officeLogo.Length > 0 )
                    {
                        this.SetOfficeLogo( officeId, officeLogo );
                    }

                    transaction.CommitTransaction();
                }
                catch
                {
                    // Rolls back on any exception, including the one thrown above and failures
                    // from the data layer, then rethrows it unchanged with its original stack.
                    transaction.RollbackTransaction();
                    throw;
                }
            }

			return results;
		}

		/// <summary>
		/// Add an office to the database
		/// </summary>
		/// <param name="officeDetail"></param>
		/// <param name="officeId"></param>
		/// <returns>The validation results</returns>
		public ValidationResults AddOffice(OfficeDetail officeDetail, out int officeId)
		{
			// Validation runs first and the duplicate-name check only on valid details; there is
			// no transaction and no settings or logo. GetOfficeIdByName returning 0 is taken to
			// mean no office has that name.
			officeId = 0;
			ValidationResults results = this._officeDetailV.Validate(officeDetail);
			
			if(results.IsValid)
			{
				// defensive coding - exit if office name already exists
				int tempOfficeId = this._ioda.GetOfficeIdByName(officeDetail.CompanyId, officeDetail.OfficeName);
				if(tempOfficeId != 0)
				{
					results.AddResult(new ValidationResult("errOfficeNameExists", officeDetail.OfficeName, "errOfficeNameExists", null, null));
				}
				else
				{
					officeId = this._ioda.AddOffice(officeDetail);
				}
			}
			return results;
		}

		public ValidationResults UpdateOffice(OfficeDetail officeDetail)
		{		
			ValidationResults results = this._officeDetailV.Validate(officeDetail);

			if (results.IsValid)
			{
				// defensive coding - exit if office name already exists
				int tempOfficeId = this._ioda.GetOfficeIdByName(officeDetail.CompanyId,officeDetail.OfficeName);
				// A match on the office's own ID is allowed, so saving office 7 under its current
				// name updates it, while a name held by office 9 adds errOfficeNameExists and
				// nothing is written.
				if(tempOfficeId != 0 && tempOfficeId != officeDetail.OfficeId)
				{
					results.AddResult(new ValidationResult("errOfficeNameExists", officeDetail.OfficeName, "errOfficeNameExists", null, null));
				}
				else
				{
					_ioda.UpdateOffice(officeDetail);
				}
			}
			return results;
		}

        public void RemoveOffice(int officeId)
        {
            // Passes straight to the data layer; no validation or transaction is applied here.
            _ioda.RemoveOffice(officeId);            
        }

        public object GetOfficeLogo(int officeId)
        {
            // Returned as object, exactly as the data layer supplies it.
            object logo = this._ioda.GetOfficeLogo(officeId);
            return logo;
        }

        public void SetOfficeLogo(int officeId, byte[] logo)
        {
            // The stored bytes are those returned by Utility.GetThumbnail for these arguments, not
            // the logo passed in.
            byte[] thumbnailLogo = Utility.GetThumbnail(140, 100, logo);
            this._ioda.SetOfficeLogo(officeId, thumbnailLogo);
        }

        /// <summary>
        /// Gets a list of all the office users by office id and status.
        /// </summary>
        /// <param name="officeId">The office to get users from.</param>
        /// <param name="userStatus">The status of the users to get.</param>
        /// <returns>A list of all the users.</returns>
        public IList<UserBrief> GetUserBriefsByOffice(int officeId, UserStatus userStatus)
        {
            // Get only those users who should be able to log into the Office Manager interface, which are physicians, 
            // pulmonologists, Office Staff, Office Administrators. 
            ISecurityDataAccess securityDataAccess = (ISecurityDataAccess)DIContext.GetObject("SecurityDataAccess");
            // Same rule lookup as GetUsersByOffice, so the candidate users match those counted in
            // office briefs for the same status.
            string specificationExpression = securityDataAccess.GetRuleExpression(INTERACTIVERULE);

            IList<UserPersonProfile> users = this._ioda.GetUsersByOffice(officeId, userStatus, specificationExpression);
            
            IList<UserBrief> briefUsers = new List<UserBrief>();
            foreach (UserPersonProfile user in users)
            {
                if (!(user.WhoAmI.IsA(EncoreRoleType.PATIENT) && user.WhoAmI.IsA(EncoreRoleType.TECH)))
                {
                    UserBrief briefUser = new UserBrief();

                    // The admin role is the first match in the order SYS_ADMIN then OFFICE_ADMIN,
                    // so a user holding both is reported as SYS_ADMIN; holding neither gives
                    // UNDEFINED.
                    if (user.WhoAmI.IsA(EncoreRoleType.SYS_ADMIN))
                    {
                        briefUser.AdminRole = EncoreRoleType.SYS_ADMIN;
                    }
                    else if (user.WhoAmI.IsA(EncoreRoleType.OFFICE_ADMIN))
                    {
                        briefUser.AdminRole = EncoreRoleType.OFFICE_ADMIN;
                    }
                    else
                    {
                        briefUser.AdminRole = EncoreRoleType.UNDEFINED;
                    }

                    // Clinical role is chosen with the same first-match rule: PULMONOLOGIST before
                    // PHYSICIAN before OFFICE_STAFF, else UNDEFINED.
                    if (user.WhoAmI.IsA(EncoreRoleType.PULMONOLOGIST))
                    {
                        briefUser.ClinicalRole = EncoreRoleType.PULMONOLOGIST;
                    }
                    else if (user.WhoAmI.IsA(EncoreRoleType.PHYSICIAN))
                    {
                        briefUser.ClinicalRole = EncoreRoleType.PHYSICIAN;
                    }
                    else if (user.WhoAmI.IsA(EncoreRoleType.OFFICE_STAFF))
                    {
                        briefUser.ClinicalRole = EncoreRoleType.OFFICE_STAFF;
                    }
                    else
                    {
                        briefUser.ClinicalRole = EncoreRoleType.UNDEFINED;
                    }

                    briefUser.EncoreUserId = user.WhoAmI.Id;
                    briefUser.FirstName = user.WhoAmI.FirstName;
                    // Modem and reporting flags are set independently of the two role fields, so a
                    // user can have them alongside any admin or clinical role.
                    briefUser.HasModemRole = user.WhoAmI.IsA(EncoreRoleType.MODEM);
                    briefUser.HasReportingRole = user.WhoAmI.IsA(EncoreRoleType.OFFICE_REPORTS);
                    // IsDeleted comes from the user's status, and OfficeId comes from the argument
                    // rather than from the user record.
                    briefUser.IsDeleted = (user.Status == UserStatus.DELETED);
                    briefUser.LastName = user.WhoAmI.LastName;
                    briefUser.MiddleName = user.WhoAmI.MiddleName;
                    briefUser.OfficeId = officeId;
                    briefUser.Title = user.WhoAmI.Title;
                    briefUser.UserName = user.Username;

                    briefUsers.Add(briefUser);
                }

            }

            return briefUsers;
        }

        public int GetOfficeIdByPersonId(int personId)
        {
            // Passes through to the data layer; what comes back for a person with no office
            // depends entirely on it.
            int officeId = _ioda.GetOfficeIdByPersonId(personId);

            return officeId;
        }

        /// <summary>
        /// Returns company name that the office is part of
        /// </summary>
        /// <param name="companyId"></param>
        /// <returns></returns>
        public string GetCompanyNameById(int companyId)
        {
            return _ioda.GetCompanyNameById(companyId);
        }

        /// <summary>
        /// Returns the Id of an office for a specified Office Name and Company Id.
        /// </summary>
        /// <param name="officeName">name of the office</param>
        /// <param name="companyId">companyId that the office belongs to</param>
        /// <returns>the Id of the Office</returns>
        public int GetOfficeIdByName(int companyId, string officeName)
        {
            // AddDMEOffice, AddOffice and UpdateOffice rely on this returning 0 when the company
            // has no office with that name.
            return _ioda.GetOfficeIdByName(companyId, officeName);
        }

        public bool IsOfficeExternalIDUnique( string externalID, OfficeTypes officeType, int companyID )
        {
            // AddDMEOffice treats false as a clash and adds errOfficeExternalIDExists to its
            // results.
            return _ioda.IsOfficeExternalIDUnique( externalID, officeType, companyID );
        }

        public Guid GetOfficeGuidByExternalID(string externalID, OfficeTypes officeType, int companyID)
        {
            return _ioda.GetOfficeGuidByExternalID(externalID, officeType, companyID);
        }

        public Guid GetOfficeGuidByID( int officeID )
        {
            return _ioda.GetOfficeGuidById( officeID );
        }

        public int GetOfficeIDByGuid( Guid officeGuid )
        {
            return _ioda.GetOfficeIDByGuid( officeGuid );
        }
        
        /// <summary>
        /// Paging, the registered filter and the out count are left entirely to the data layer.
        /// </summary>
        public List<OfficeSearchResult> GetOfficeSearchResultsOfSameType( int officeID, int companyId, bool registered, OfficeTypes officeType, int page, int pageSize, GridView view, out int results )
        {
            return _ioda.GetOfficeSearchResultsOfSameType( officeID, companyId, registered, officeType, page, pageSize, view, out results );
        }

        public List<OfficeBrief> GetOfficeBriefs(OfficeStateFilter stateFilter)
        {
            // Unlike the company overload above, nothing is filtered or counted here; the data
            // layer builds the briefs from the filter alone.
            return _ioda.GetOfficeBriefs(stateFilter);
        }

        /// <summary>
        /// Returns office type of specified office
        /// </summary>
        /// <param name="officeID"></param>
        /// <returns></returns>
        public OfficeTypes GetOfficeTypeByID(int officeID)
        {
            // Passes the ID through unchanged and returns the data layer's office type.
            return _ioda.GetOfficeTypeByID( officeID );
        }

    }
}
