/*
 * Business-layer facade over an office data access object: it lists offices, companies, office
 * users and time zones, and inserts offices from a wizard. Instances come only from Factory, which
 * resolves the data access object from the DI container; nearly every method forwards to it.
 * Office list queries fetch first and then, unless the filter is all, pass the list through
 * FilterOfficesByState. User queries first ask a security data access object, resolved on each
 * call, for the InteractiveLogin rule expression and hand it to the office query; some then filter
 * or map the users by role.
 */
using System;
using System.Collections.Generic;
using Encore.DataContainers;
using Encore.DataContainers.People;
using Encore.DataContainers.BusinessUnits;
using Encore.DAL.Interface;
using Encore.Exception;
using Encore.DI;
using Encore.Utilities;
using Encore.Features;
using Encore.Validation;

namespace Encore.BL
{
    public class OfficeFacade
    {
        /// <summary>
        /// Key passed to GetRuleExpression by both GetUsersByOffice overloads and by
        /// GetEncoreUsersByOffice.
        /// </summary>
        private const string INTERACTIVERULE = "InteractiveLogin";
        /// <summary>
        /// Assigned once in the constructor; every office, company and time zone call goes through
        /// it.
        /// </summary>
        private IOfficeDataAccess iofficeDataAccess;

        /// <summary>
        /// Private, so the only way to get an instance is Factory, which supplies the resolved data
        /// access object.
        /// </summary>
        private OfficeFacade(IOfficeDataAccess iofficeDataAccess)
        {
            this.iofficeDataAccess = iofficeDataAccess;
        }

        /// <summary>
        /// Builds a new facade on each call by resolving "OfficeDataAccess" from DIContext and
        /// casting it. Any exception, such as a missing registration or a failed cast, is rethrown
        /// as DataAccessException with the original as the inner exception.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", MessageId = "Encore.Exception.DataAccessException.#ctor(System.String,System.Exception)")]
        public static OfficeFacade Factory()
        {
            OfficeFacade facade = null;

            try
            {
                IOfficeDataAccess iofficeDataAccess = (IOfficeDataAccess)DIContext.GetObject("OfficeDataAccess");
                facade = new OfficeFacade(iofficeDataAccess);
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("OfficeFacade::Factory could not connect to database", ex);
            }
            return facade;
        }

        /// <summary>
        /// Always returns a new list and never the input list. With registered it keeps offices
        /// whose IsRegistered is true; with unregistered it keeps those where it is false. For
        /// three offices with one registered, registered yields 1 office and unregistered yields 2.
        /// </summary>
        private List<Office> FilterOfficesByState(List<Office> offices, OfficeStateFilter filter)
        {
            List<Office> retlist = null;
            switch (filter)
            {
                case OfficeStateFilter.registered:
                    retlist = new List<Office>();
                    foreach (Office office in offices)
                    {
                        if (office.IsRegistered)
                        {
                            retlist.Add(office);
                        }
                    }
                    break;
                case OfficeStateFilter.unregistered:
                    retlist = new List<Office>();
                    foreach (Office office in offices)
                    {
                        if (!office.IsRegistered)
                        {
                            retlist.Add(office);
                        }
                    }
                    break;
                case OfficeStateFilter.all:
                // Any value outside the named members, such as (OfficeStateFilter)5, lands here
                // and copies every office, the same as all.
                default:
                    retlist = new List<Office>(offices);
                    break;
            }
            if (retlist == null)
            {
                retlist = new List<Office>();
            }
            return retlist;
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        public List<Office> GetOffices(OfficeStateFilter filter)
        {
            List<Office> offices = iofficeDataAccess.GetAllOffices();
            // With all, the list from the data access layer is handed back as is, without copying;
            // other filters return a fresh list built by FilterOfficesByState.
            if (filter == OfficeStateFilter.all)
            {
                return offices;
            }
            else
            {
                List<Office> retlist = FilterOfficesByState(offices, filter);
                return retlist;
            }
        }

        /// <summary>
        /// Same flow as the parameterless overload, but the query is scoped to one company.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        public List<Office> GetOffices(int companyId, OfficeStateFilter filter)
        {
            List<Office> offices = iofficeDataAccess.GetAllOffices(companyId);
            if (filter == OfficeStateFilter.all)
            {
                return offices;
            }
            else
            {
                List<Office> retlist = FilterOfficesByState(offices, filter);
                return retlist;
            }
        }

        /// <summary>
        /// Builds one brief per office after state filtering; each brief's user count comes from
        /// PopulateOfficeBriefs.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        [Obsolete("This method has been moved to the OfficeManagement BO.")]
        public List<OfficeBrief> GetOfficeBriefs(int companyId, OfficeStateFilter filter)
        {
            List<Office> offices = iofficeDataAccess.GetAllOffices(companyId);
            List<OfficeBrief> retlist;

            if (filter == OfficeStateFilter.all)
            {
                retlist = PopulateOfficeBriefs(offices);
            }
            else
            {
                List<Office> rofflist = FilterOfficesByState(offices, filter);
                retlist = PopulateOfficeBriefs(rofflist);
            }

            return retlist;
        }

        /// <summary>
        /// Keeps input order. QuantityOfficeUsers is the count, as a string, of active users
        /// holding the Clinician role, so every office costs a rule lookup plus a user query. For
        /// example, an office with 4 active users of whom 3 are clinicians gets "3".
        /// </summary>
        [Obsolete("This method has been moved to the OfficeManagement BO.")]
        List<OfficeBrief> PopulateOfficeBriefs(List<Office> offices)
        {
            List<OfficeBrief> retlist = new List<OfficeBrief>();
            OfficeBrief ob;
            IList<UserPersonProfile> iuserpersonProfile;

            foreach (Office office in offices)
            {
                ob = new OfficeBrief();
                ob.OfficeId = office.Id;
                ob.OfficeName = office.Name;
                iuserpersonProfile = this.GetUsersByOffice(office.Id, EncoreRoleType.Clinician);
                ob.QuantityOfficeUsers = iuserpersonProfile.Count.ToString();
                retlist.Add(ob);
            }

            return retlist;
        }

        /// <summary>
        /// Same filtering flow as the other overloads, with the query limited to one office type.
        /// </summary>
        public List<Office> GetOffices(OfficeTypes officeType, OfficeStateFilter filter)
        {
            List<Office> offices = iofficeDataAccess.GetAllOffices(officeType);
            if (filter == OfficeStateFilter.all)
            {
                return offices;
            }
            else
            {
                List<Office> retlist = FilterOfficesByState(offices, filter);
                return retlist;
            }
        }

        /// <summary>
        /// Gets the base information for the offices
        /// </summary>
        /// <param name="companyId"></param>
        /// <param name="officeId"></param>
        /// <param name="officeType"></param>
        /// <param name="registered"></param>
        /// <returns>List of OfficeBase containing the base office information</returns>
        public List<OfficeBase> GetOfficesBaseInformation(int companyId, int? officeId, OfficeTypes officeType, bool? registered)
        {
            // officeId and registered are forwarded unchanged, null included; this method adds no
            // handling of its own for them.
            return iofficeDataAccess.GetAllOfficesBaseInfo(companyId, officeId, officeType, registered);
        }

        /// <summary>
        /// Paging and sorting arguments go straight to the data access layer, which also sets
        /// pageCount.
        /// </summary>
        public List<OfficeSearchResult> GetOfficeSearchResults(string filterValue, OfficeTypes officeType, bool? registered, int page, int resultsPerPage, string orderBy
            , string sortOrder, out int pageCount)
        {
            return iofficeDataAccess.GetOfficeSearchResults(filterValue, officeType, registered, page, resultsPerPage, orderBy, sortOrder, out pageCount);
        }

        /// <summary>
        /// No state filter is applied, so registered and unregistered offices are both returned.
        /// </summary>
        public List<Office> GetOffices(OfficeTypes officeType)
        {
            List<Office> offices = iofficeDataAccess.GetAllOffices(officeType);
            return offices;
        }

        /// <summary>
        /// The parameter order differs from the other overloads: the filter comes before the office
        /// type.
        /// </summary>
        public List<Office> GetOffices(int companyId, OfficeStateFilter filter, OfficeTypes officeType)
        {
            List<Office> offices = iofficeDataAccess.GetAllOffices(companyId, officeType);
            if (filter == OfficeStateFilter.all)
            {
                return offices;
            }
            else
            {
                List<Office> retlist = FilterOfficesByState(offices, filter);
                return retlist;
            }

        }

        public string GetCompanyNameById(int companyId)
        {
            string companyName = iofficeDataAccess.GetCompanyNameById(companyId);
            return companyName;
        }

        public int GetCompanyIdByOfficeId(int officeId)
        {
            return iofficeDataAccess.GetCompanyIdByOfficeId(officeId);
        }

        [Obsolete("This method has been moved to the OfficeManagement BO.")]
        public Office GetOfficeInfo(int officeId)
        {
            Office office = iofficeDataAccess.GetOfficeInfo(officeId);
            return office;
        }

        /// <summary>
        /// Looks the office up by username instead of by id.
        /// </summary>
        public Office GetOfficeInfo(string username)
        {
            Office office = iofficeDataAccess.GetOfficeInfo(username);
            return office;
        }

        public Company GetCompanyInfo(string username)
        {
            Company company = iofficeDataAccess.GetCompanyInfo(username);
            return company;
        }

        [Obsolete("This method has been moved to the OfficeManagement BO.")]
        public object GetOfficeLogo(int officeId)
        {
            object obj = iofficeDataAccess.GetOfficeLogo(officeId);
            return obj;
        }

        [Obsolete("This method has been moved to the OfficeManagement BO.")]
        public int GetOfficeIdByPersonId(int personId)
        {
            int officeId = iofficeDataAccess.GetOfficeIdByPersonId(personId);
            return officeId;
        }

        /// <summary>
        /// Only users with Active status are queried, whatever role is asked for. The result is a
        /// new list holding those whose WhoAmI.IsA reports the given role; for example, asking for
        /// Clinician keeps 2 of 5 active users if 2 hold that role.
        /// </summary>
        public IList<UserPersonProfile> GetUsersByOffice(int officeId, EncoreRoleType roleTypeFilter)
        {
            // Resolved from DIContext on every call rather than stored like the office data access
            // object.
            ISecurityDataAccess securityDataAccess = (ISecurityDataAccess)DIContext.GetObject("SecurityDataAccess");
            string ruleExpression = securityDataAccess.GetRuleExpression(INTERACTIVERULE);
            IList<UserPersonProfile> iuserpersonProfileArray = iofficeDataAccess.GetUsersByOffice(officeId, UserStatus.Active, ruleExpression);
            IList<UserPersonProfile> retList = new List<UserPersonProfile>();

            foreach (UserPersonProfile upp in iuserpersonProfileArray)
            {
                if (upp.WhoAmI.IsA(roleTypeFilter))
                {
                    retList.Add(upp);
                }
            }

            return retList;
        }

        /// <summary>
        /// Unlike the role overload, the status is chosen by the caller and the users come back
        /// without filtering.
        /// </summary>
        [Obsolete("This method has been moved to the OfficeManagement BO.")]
        public IList<UserPersonProfile> GetUsersByOffice(int officeId, UserStatus userStatus)
        {
            ISecurityDataAccess securityDataAccess = (ISecurityDataAccess)DIContext.GetObject("SecurityDataAccess");
            string ruleExpression = securityDataAccess.GetRuleExpression(INTERACTIVERULE);
            IList<UserPersonProfile> iuserpersonProfileArray = iofficeDataAccess.GetUsersByOffice(officeId, userStatus, ruleExpression);
            return iuserpersonProfileArray;
        }

        /// <summary>
        /// Maps each profile to a UserBrief, collapsing its roles into one admin role and one
        /// clinical role plus modem and reporting flags.
        /// </summary>
        [Obsolete("This method has been moved to the OfficeManagement BO.")]
        public IList<UserBrief> GetEncoreUsersByOffice(int officeId, UserStatus userStatus)
        {
            ISecurityDataAccess securityDataAccess = (ISecurityDataAccess)DIContext.GetObject("SecurityDataAccess");
            string ruleExpression = securityDataAccess.GetRuleExpression(INTERACTIVERULE);
            IList<UserPersonProfile> iuserpersonProfileArray = iofficeDataAccess.GetUsersByOffice(officeId, userStatus, ruleExpression);
            IList<UserBrief> retList = new List<UserBrief>();
            UserBrief userBrief;

            foreach (UserPersonProfile upp in iuserpersonProfileArray)
            {
                userBrief = new UserBrief();

                // OfficeAdmin takes precedence over CompanyAdmin, so a user holding both is
                // reported as OfficeAdmin.
                if (upp.WhoAmI.IsA(EncoreRoleType.OfficeAdmin))
                {
                    userBrief.AdminRole = EncoreRoleType.OfficeAdmin;
                }
                else if (upp.WhoAmI.IsA(EncoreRoleType.CompanyAdmin))
                {
                    userBrief.AdminRole = EncoreRoleType.CompanyAdmin;
                }
                else
                {
                    userBrief.AdminRole = EncoreRoleType.None;
                }

                // Clinical role precedence is ClinicAdmin, then Clinician, then Patient; a user
                // who is both Clinician and Patient is reported as Clinician.
                if (upp.WhoAmI.IsA(EncoreRoleType.ClinicAdmin))
                {
                    userBrief.ClinicalRole = EncoreRoleType.ClinicAdmin;
                }
                else if (upp.WhoAmI.IsA(EncoreRoleType.Clinician))
                {
                    userBrief.ClinicalRole = EncoreRoleType.Clinician;
                }
                else if (upp.WhoAmI.IsA(EncoreRoleType.Patient))
                {
                    userBrief.ClinicalRole = EncoreRoleType.Patient;
                }
                else
                {
                    userBrief.ClinicalRole = EncoreRoleType.None;
                }

                userBrief.EncoreUserId = upp.WhoAmI.Id;
                userBrief.FirstName = upp.WhoAmI.FirstName;
                userBrief.HasModemRole = upp.WhoAmI.IsA(EncoreRoleType.Modem);
                userBrief.HasReportingRole = upp.WhoAmI.IsA(EncoreRoleType.Reporting);
                // Set from the requested status, not from the user's own record, so querying
                // Deleted marks every returned brief as deleted.
                userBrief.IsDeleted = (userStatus == UserStatus.Deleted);
                userBrief.LastName = upp.WhoAmI.LastName;
                userBrief.MiddleName = upp.WhoAmI.MiddleName;
                // Taken from the argument; every brief in the result carries the same office id.
                userBrief.OfficeId = officeId;
                userBrief.Title = upp.WhoAmI.Title;
                userBrief.UserName = upp.Username;
                retList.Add(userBrief);
            }

            return retList;
        }

        [Obsolete("This method has been moved to the OfficeManagement BO.")]
        public void AddOffice(Office office)
        {
            iofficeDataAccess.AddOffice(office);
        }

        [Obsolete("This method has been moved to the OfficeManagement BO.")]
        public void UpdateOffice(Office office)
        {
            iofficeDataAccess.UpdateOffice(office);
        }

        [Obsolete("This method has been moved to the OfficeManagement BO.")]
        public void RemoveOffice(int officeId)
        {
            iofficeDataAccess.RemoveOffice(officeId);
        }

        [Obsolete("This method has been moved to the OfficeManagement BO.")]
        public void SetOfficeLogo(int officeId, byte[] logo)
        {
            // Only the thumbnail produced by Utility.GetThumbnail, called with 140 and 100, is
            // stored; the logo bytes as passed in are not saved.
            byte[] thumbnailBytes = Utility.GetThumbnail(140, 100, logo);
            iofficeDataAccess.SetOfficeLogo(officeId, thumbnailBytes);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        public IList<EncoreTimeZone> GetTimeZones()
        {
            // Forwards to the data access layer and returns its list.
            IList<EncoreTimeZone> timeZoneList = iofficeDataAccess.GetTimeZones();
            return timeZoneList;
        }

        /// <summary>
        /// Looks up the time zone tied to the user with the given username.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1706:ShortAcronymsShouldBeUppercase", MessageId = "Member")]
        public EncoreTimeZone GetTzOffsetByUser(string username)
        {
            EncoreTimeZone tztobj = iofficeDataAccess.GetTzOffsetByUser(username);
            return tztobj;
        }

        /// <summary>
        /// Same as GetTzOffsetByUser but keyed by patient id.
        /// </summary>
        public EncoreTimeZone GetTzOffsetByPatient(int patientId)
        {
            EncoreTimeZone tztobj = iofficeDataAccess.GetTzOffsetByPatient(patientId);
            return tztobj;
        }

        /// <summary>
        /// Inserts office from wizard.
        /// </summary>
        /// <param name="person">The person.</param>
        /// <param name="office">The office.</param>
        /// <param name="LCID">The LCID.</param>
        public void InsertCoFromWizard(Person person, Office office, int LCID, Company parent)
        {
            // Only person and office are checked up front; parent is read only after the insert
            // call has run.
            ArgumentValidation.CheckForNullReference(person, "person");
            ArgumentValidation.CheckForNullReference(office, "office");

            // The insert runs before any feature is enabled, so an exception thrown here leaves
            // the feature untouched.
            iofficeDataAccess.IsertCoFromWizard(person, office, LCID);
            // Enum values are compared through their names. For a parent shipped to US or CA whose
            // new office type is DME or FullServiceSleepLab, the SleepMapper feature is turned on
            // for the parent company's id; any other country or type leaves features alone.
            if (parent.ShippedToCountry.ToString() == Country.US.ToString() || parent.ShippedToCountry.ToString() == Country.CA.ToString())
            {
                if (office.Type.ToString() == "DME" || office.Type.ToString() == "FullServiceSleepLab")
                {
                    FeatureManager.EnableCompanyFeature(parent.Id, "SleepMapper");
                }
            }


        }

        /// <summary>
        /// all is 0, so an unset or default OfficeStateFilter means no state filtering.
        /// </summary>
        public enum OfficeStateFilter : int
        {
            all = 0,
            registered = 1,
            unregistered = 2,
        }

    }
}
