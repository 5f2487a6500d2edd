using System;
using System.Collections.Generic;
using Encore.DataContainers;
using Encore.DataContainers.BusinessUnits;
using Encore.DataContainers.People;
using Encore.DataContainers.SR;
using Encore.Features;

namespace Encore.DAL.Interface
{
    /// <summary>
    /// Data access for the back office: company accounts by sold-to and ship-to, admin logins,
    /// referral accounts, agreements, and the user store the security facades work on.
    /// </summary>
    public interface IRIAdminDataAccess
    {
        /// <summary>0 when neither id exists, 1 when only the ship-to exists, 2 when only the sold-to exists, 3 when both exist.</summary>
        int CompanyExists(string soldToCompanyId, string shipToCompanyId);

        bool NamedCompanyExists(string companyName);

        bool CompanyActive(int ownedByCompanyID);

        bool CreateCompanyAccount(string soldToCompanyID, string shipToCompanyID, string companyName, string csrID, string countryCode, string username, string password, ref int companyID);

        bool CreateCompanyAdminAccount(string soldToCompanyID, string shipToCompanyID, string csrID, string username, string password);

        bool ActivateCompanyAccount(string soldToCompanyID, string shipToCompanyID, string csrID, bool activate);

        void CreateReferralAccount(Company company, IList<UserPersonProfile> users, string adminUsername, string adminPwd, int LCID, out int companyID);

        /// <summary>Sets the company's sold-to and ship-to to ids, derived from the seeds, that no company has.</summary>
        void GetUniqueSoldToShipTo(Company company, string soldToSeed, string shipToSeed);

        void InsertReferralAccountCreationResult(string passPhrase, string initialUsername, string refResult);

        void InsertResupplyAgreement(DateTime dateAccepted, string digitalSignature, LicenseType agreementType, SRLicenseAgreedUser authorizedUser, string agreementText);

        void InsertAgreement(DateTime dateAccepted, string digitalSignature, LicenseType agreementType, string agreementText);

        void InsertAgreement(string userName, DateTime dateAccepted, string digitalSignature, LicenseType agreementType, string agreementText);

        bool UserExists(string username);

        /// <summary>The login and its person, or null for an unknown user name.</summary>
        UserPersonProfile GetUserProfile(string username);

        /// <summary>The person of a user, or null for an unknown user id.</summary>
        Person GetPersonByUserId(int userId);

        IList<UserPersonProfile> GetUsersByRole(EncoreRoleType role, OfficeTypes officeType, UserStatus status);

        void SetUserLock(string username, bool locked);

        void SetUserPassword(string username, string password);
    }
}
