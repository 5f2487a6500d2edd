/*
 * Provides administrative operations for company accounts, company admin users, password resets,
 * referral accounts, agreements and a single system-wide message. Validation and lookup failures
 * come back as EncoreSAPIFError codes. Instances come from Factory, which resolves the data-access
 * object through DIContext and builds the security and user facades; the private constructor
 * stores them in three fields used by the account methods. Company operations share one flow:
 * validate the ID, name and CSR strings, ask CompanyExists for an integer that is cast to
 * CompanyStatus, then branch on it. The public system-message methods each resolve their own
 * data-access object on every call.
 */
using System;
using System.Collections.Generic;
using Encore.CoreExceptions;
using Encore.Exception;
using Encore.BL.Security;
using Encore.DAL.Interface;
using Encore.Features;
using Encore.DataContainers;
using Encore.DI;
using Encore.Logger;
using Encore.SqlServer.Contract;
using Encore.Utilities;
using Encore.Validation;
using Encore.DAL.Interface.Notifications;
using Encore.DataContainers.People;
using Encore.DataContainers.BusinessUnits;
using Encore.DataContainers.SR;
using Encore.DataContainers.Entity;

namespace Encore.BL
{
	public class RIAdminFacade
	{
		/// <summary>
		/// FillerValue takes 0, so M_wired, Q_single and Q_mulitple have the values 1, 2 and 3.
		/// </summary>
		public enum CallPlanParts : int
		{
			FillerValue,
			M_wired,
			Q_single,
			Q_mulitple
		}
		/// <summary>
		/// Implicit members count on from the previous value. Success is 0 and UserNotFound is 15,
		/// 16 is skipped, SysMsg_MessageMissing continues at 22 after SIMAlreadyExists = 21, and
		/// UnknownError follows NullParameter as 99. Inserting or reordering a member without an
		/// explicit value shifts every implicit value after it.
		/// </summary>
		public enum EncoreSAPIFError
		{
			Success,
			ArgumentSoldTo,
			ArgumentShipTo,
			ArgumentCompanyName,
			ArgumentCsrID,
			ArgumentGuid,
			EncoreFailure,
			CompanyAlreadyExists,
			CompanyNotFound,
			SoldToNotFound,
			ShipToNotFound,
			ArgumentModemMaterial,
			ArgumentModemSerial,
			UnableToCommission,
			UnableToDecommission,
			UserNotFound,
			UnknownCallPlanPart = 17,
			UnknownModem = 18,
			UnknownSIM = 19,
			ModemAlreadyExists = 20,
			SIMAlreadyExists = 21,
			SysMsg_MessageMissing,     //22
			SysMsg_MessageTooLong,     //23
			SysMsg_StartDateMissing,   //24
			SysMsg_EndDateMissing,     //25
			SysMsg_PeriodNegative,     //26
			SysMsg_PeriodInThePast,    //27
			SysMsg_UserIdInvalid,       //28
			ArgumentSIMIdentifier,		//29
			UnknownCountryCode,			//30
			EmptyCountryCode,			//31
			NullParameter = 98,
			UnknownError,
		}

		/// <summary>
		/// The order matters because GetCompanyStatus casts the integer from CompanyExists straight
		/// to this enum. Values 0 through 3 must mean none found, ship-to only, sold-to only and
		/// both; any other integer reaches the default branch of the callers' switches.
		/// </summary>
		private enum CompanyStatus
		{
			NotFound,
			ShipToFound,
			SoldToFound,
			BothFound
		}

		/// <summary>
		/// Factory method for creating RIAdminFacade object
		/// </summary>
		/// <returns></returns>
		public static RIAdminFacade Factory()
		{
			RIAdminFacade facade = null;
			// Any failure while resolving or constructing the dependencies is wrapped in a
			// DataAccessException, so this method either returns a constructed facade or throws.
			try
			{
				IRIAdminDataAccess ada = (IRIAdminDataAccess)DIContext.GetObject("RIAdminDataAccess");
				FormsSecurityFacade sf = FormsSecurityFacade.Factory();
				UserFacade uf = UserFacade.Factory();

				facade = new RIAdminFacade(ada, sf, uf);
			}
			catch (System.Exception e)
			{
				throw new DataAccessException("RIAdminFacade::Factory could not create RIAdminFacade", e);
			}

			return facade;
		}

		/// <summary>
		/// Creates a company when at least one of the sold-to and ship-to IDs is not yet known, and
		/// reports CompanyAlreadyExists only when both are found. Validation failures return their
		/// own codes before any database work. DataAccessException maps to EncoreFailure and other
		/// SystemException types map to UnknownError, while exceptions outside those two families
		/// propagate to the caller.
		/// </summary>
		public RIAdminFacade.EncoreSAPIFError CreateCompanyAccount
			(string soldToCompanyID, string shipToCompanyID, string companyName, string csrID, string countryCode, int featureSetID, out string username, out string password)
		{
			EncoreSAPIFError encoreSAPError = EncoreSAPIFError.UnknownError;

			// Both out values stay empty for every validation or lookup failure. Once generated
			// inside the transaction they keep their values whatever the insert's result, so
			// callers should use them only when the result is Success.
			username = string.Empty;
			password = string.Empty;

			try
			{
				if (!IsCompanyIDValid(soldToCompanyID))
					return EncoreSAPIFError.ArgumentSoldTo;
				if (!IsCompanyIDValid(shipToCompanyID))
					return EncoreSAPIFError.ArgumentShipTo;
				if (!IsCompanyNameValid(companyName))
					return EncoreSAPIFError.ArgumentCompanyName;
				if (!IsCsrIDValid(csrID))
					return EncoreSAPIFError.ArgumentCsrID;
				bool hasCountryCode = Validator.ValidateRequired(countryCode);
				if (!hasCountryCode)
				{
					const string errorMessage = "Error creating company account: soldToCompanyID={0},shipToCompanyID={1},companyName={2},statusMessage={3}";
					const string statusMessage = "Country Code is a required field.";
					Log.LogError(
						string.Format(errorMessage, soldToCompanyID, shipToCompanyID, companyName, statusMessage) + Environment.NewLine + statusMessage,
						GetType());
					return EncoreSAPIFError.EmptyCountryCode;
				}

				// The length must be exactly two characters: "USA" fails here and returns
				// UnknownCountryCode, not EmptyCountryCode.
				bool hasValidCountryCode = Validator.ValidateLength(countryCode, 2, 2);
				if (!hasValidCountryCode)
				{
					const string errorMessage = "Error creating company account: soldToCompanyID={0},shipToCompanyID={1},companyName={2},statusMessage={3}";
					var statusMessage = "Country Code is invalid. Length should be two characters. The provided country code was : " + countryCode;
					Log.LogError(
						string.Format(errorMessage, soldToCompanyID, shipToCompanyID, companyName, statusMessage) + Environment.NewLine + statusMessage,
						GetType());
					return EncoreSAPIFError.UnknownCountryCode;
				}
				
			
			CompanyStatus companyStatus = GetCompanyStatus(soldToCompanyID, shipToCompanyID);

			switch (companyStatus)
			{
				case CompanyStatus.NotFound:
				// Partial matches fall through to the creation path together with NotFound, so a
				// company is created whenever either ID is new.
				case CompanyStatus.ShipToFound:
				case CompanyStatus.SoldToFound:
					// The transaction is resolved per call from DIContext and spans username
					// generation, password creation, the account insert and the feature changes.
					IDALTransaction tran = (IDALTransaction)DIContext.GetObject("DALTransaction");
					try
					{
						tran.BeginTransaction();

						username = _uf.CreateCompanyAdminUsername(companyName);
						password = UserManagement.CreateEnhancedRandomPassword();

						int companyID = 0;
						// companyID is filled through the ref argument and is needed by every
						// feature call below.
						bool cbCreated = _ada.CreateCompanyAccount(soldToCompanyID, shipToCompanyID, companyName, csrID, countryCode, username, password, ref companyID);
						if (cbCreated)
						{
							// The feature set is applied first and selected features are then
							// disabled on top of it. Both comparisons ignore case, so featureSetID
							// 1 with "ca" disables CMSCompliance and VIC90, and any other non-US
							// code also disables ModemConfiguration. Other feature set IDs are
							// left unchanged.
							FeatureManager.SetCompanyFeatureSet(companyID, featureSetID);
							// Turn off features if the country code is not US.
							if ((featureSetID == 1) && (string.Compare(countryCode, "US", true) != 0))
							{
								// Only turn specific features if the country code is CA.
								if (string.Compare(countryCode, "CA", true) == 0)
								{
									FeatureManager.DisableCompanyFeature(companyID, "CMSCompliance");
									FeatureManager.DisableCompanyFeature(companyID, "VIC90");
								}
								else
								{
									FeatureManager.DisableCompanyFeature(companyID, "CMSCompliance");
									FeatureManager.DisableCompanyFeature(companyID, "ModemConfiguration");
									FeatureManager.DisableCompanyFeature(companyID, "VIC90");
								}
							}
							encoreSAPError = EncoreSAPIFError.Success;
							// Commit comes only after the feature changes, so an exception from
							// any of them reaches the catch below and rolls the transaction back.
							tran.CommitTransaction();
						}
						else
						{
							encoreSAPError = EncoreSAPIFError.EncoreFailure;
							tran.RollbackTransaction();
						}
					}
					catch (System.Exception)
					{
						// After the rollback the exception is rethrown; the outer catches turn it
						// into a result code if it is a DataAccessException or a SystemException.
						tran.RollbackTransaction();
						throw;
					}

					break;
				case CompanyStatus.BothFound:
					encoreSAPError = EncoreSAPIFError.CompanyAlreadyExists;
					break;
				default:
					encoreSAPError = EncoreSAPIFError.UnknownError;
					break;
			}
			}
			catch (DataAccessException)
			{
				encoreSAPError = EncoreSAPIFError.EncoreFailure;
			}
			catch (SystemException)
			{
				encoreSAPError = EncoreSAPIFError.UnknownError;
			}

			return (encoreSAPError);
		}


		/// <summary>
		/// Adds an admin login to an existing company, so both IDs must be found; each partial or
		/// missing match is reported with its own code and a message naming the missing ID. Unlike
		/// CreateCompanyAccount it skips the country-code checks and runs without a transaction.
		/// statusMessage explains every returned outcome, including formatted exception text.
		/// </summary>
		public RIAdminFacade.EncoreSAPIFError CreateCompanyAdminAccount
			(string soldToCompanyID, string shipToCompanyID, string companyName, string csrID, out string username, out string password,
			out string statusMessage)
		{
			EncoreSAPIFError encoreSAPError = EncoreSAPIFError.UnknownError;

			username = string.Empty;
			password = string.Empty;
			statusMessage = string.Empty;

			try
			{
				if (!IsCompanyIDValid(soldToCompanyID))
				{
					statusMessage = "soldToCompanyID parameter is invalid.";

					return EncoreSAPIFError.ArgumentSoldTo;
				}
				if (!IsCompanyIDValid(shipToCompanyID))
				{
					statusMessage = "shipToCompanyID parameter is invalid.";
					return EncoreSAPIFError.ArgumentShipTo;
				}
				if (!IsCompanyNameValid(companyName))
				{
					statusMessage = "companyName parameter is invalid.";
					return EncoreSAPIFError.ArgumentCompanyName;
				}
				if (!IsCsrIDValid(csrID))
				{
					statusMessage = "csrID parameter is invalid.";
					return EncoreSAPIFError.ArgumentCsrID;
				}

				CompanyStatus companyStatus = GetCompanyStatus(soldToCompanyID, shipToCompanyID);

				switch (companyStatus)
				{
					case CompanyStatus.NotFound:
						encoreSAPError = EncoreSAPIFError.CompanyNotFound;
						statusMessage = string.Format("{0} and {1} does not exist", soldToCompanyID, shipToCompanyID);
						break;
					case CompanyStatus.ShipToFound:
						// ShipToFound means the sold-to ID is the one missing, so the code and the
						// message name the sold-to ID.
						encoreSAPError = EncoreSAPIFError.SoldToNotFound;
						statusMessage = string.Format("{0} does not exist", soldToCompanyID);
						break;
					case CompanyStatus.SoldToFound:
						// This is the reverse case: only the sold-to ID exists, so the ship-to ID
						// is reported missing.
						encoreSAPError = EncoreSAPIFError.ShipToNotFound;
						statusMessage = string.Format("{0} does not exist", shipToCompanyID);
						break;
					case CompanyStatus.BothFound:
						username = _uf.CreateCompanyAdminUsername(companyName);
						password = UserManagement.CreateEnhancedRandomPassword();


						// Username and password are generated before the insert and remain in the
						// out parameters even when it returns false.
						bool cbCreated = _ada.CreateCompanyAdminAccount(soldToCompanyID, shipToCompanyID, csrID, username, password);
						if (cbCreated)
						{
							encoreSAPError = EncoreSAPIFError.Success;
							statusMessage = "OK";
						}
						else
						{
							encoreSAPError = EncoreSAPIFError.EncoreFailure;
							statusMessage = "Unknown database error";
						}
						break;
					default:
						encoreSAPError = EncoreSAPIFError.UnknownError;
						statusMessage = "Unknown status returned from GetCompanyStatus";
						break;
				}
			}
			catch (DataAccessException dae)
			{
				encoreSAPError = EncoreSAPIFError.EncoreFailure;
				statusMessage = Utility.FormatException(dae);
			}
			catch (SystemException se)
			{
				encoreSAPError = EncoreSAPIFError.UnknownError;
				statusMessage = Utility.FormatException(se);
			}

			return (encoreSAPError);
		}

		/// <summary>
		/// Resets the password of an existing user, unlocks the account and returns the new
		/// password. An unknown username returns UserNotFound without touching security data.
		/// </summary>
		public RIAdminFacade.EncoreSAPIFError ResetPassword(string username, out string password, out string statusMessage)
		{
			EncoreSAPIFError encoreSAPError = EncoreSAPIFError.UnknownError;

			password = string.Empty;
			statusMessage = string.Empty;

			try
			{
				if (_uf.UserExists(username) == true)
				{
					password = ((SecurityFacade_OLD)_sf).ResetPassword(username);
					// resetting a password also unlocks the account
					_sf.ToggleUserLock(username, 0);
					encoreSAPError = EncoreSAPIFError.Success;
					statusMessage = "OK";
				}
				else
				{
					encoreSAPError = EncoreSAPIFError.UserNotFound;
					statusMessage = "Unknown username";
				}
			}
			catch (DataAccessException dae)
			{
				encoreSAPError = EncoreSAPIFError.EncoreFailure;
				// The password is cleared on failure, so a password produced before a later
				// exception, such as one from the unlock step, is never returned.
				password = string.Empty;
				statusMessage = Utility.FormatException(dae);
			}
			catch (SystemException se)
			{
				encoreSAPError = EncoreSAPIFError.UnknownError;
				password = string.Empty;
				statusMessage = Utility.FormatException(se);
			}

			return (encoreSAPError);
		}

		/// <summary>
		/// Activates or deactivates a company according to activate. It runs the same validation
		/// and existence checks as CreateCompanyAdminAccount, minus the company name, and the
		/// data-access result decides between Success and EncoreFailure.
		/// </summary>
		public RIAdminFacade.EncoreSAPIFError ActivateCompanyAccount
			(string soldToCompanyID, string shipToCompanyID, string csrID, bool activate, out string statusMessage)
		{
			EncoreSAPIFError encoreSAPError = EncoreSAPIFError.UnknownError;

			statusMessage = string.Empty;

			try
			{
				if (!IsCompanyIDValid(soldToCompanyID))
				{
					statusMessage = "soldToCompanyID parameter is invalid.";
					return EncoreSAPIFError.ArgumentSoldTo;
				}
				if (!IsCompanyIDValid(shipToCompanyID))
				{
					statusMessage = "shipToCompanyID parameter is invalid.";
					return EncoreSAPIFError.ArgumentShipTo;
				}
				if (!IsCsrIDValid(csrID))
				{
					statusMessage = "csrID parameter is invalid.";
					return EncoreSAPIFError.ArgumentCsrID;
				}

				CompanyStatus companyStatus = GetCompanyStatus(soldToCompanyID, shipToCompanyID);

				switch (companyStatus)
				{
					case CompanyStatus.NotFound:
						encoreSAPError = EncoreSAPIFError.CompanyNotFound;
						statusMessage = string.Format("{0} and {1} does not exist", soldToCompanyID, shipToCompanyID);
						break;
					case CompanyStatus.ShipToFound:
						encoreSAPError = EncoreSAPIFError.SoldToNotFound;
						statusMessage = string.Format("{0} does not exist", soldToCompanyID);
						break;
					case CompanyStatus.SoldToFound:
						encoreSAPError = EncoreSAPIFError.ShipToNotFound;
						statusMessage = string.Format("{0} does not exist", shipToCompanyID);
						break;
					case CompanyStatus.BothFound:
						bool cbCreated = _ada.ActivateCompanyAccount(soldToCompanyID, shipToCompanyID, csrID, activate);
						if (cbCreated)
						{
							encoreSAPError = EncoreSAPIFError.Success;
							statusMessage = "OK";
						}
						else
						{
							encoreSAPError = EncoreSAPIFError.EncoreFailure;
							statusMessage = "Unknown database error";
						}
						break;
					default:
						encoreSAPError = EncoreSAPIFError.UnknownError;
						statusMessage = "Unknown status returned from GetCompanyStatus";
						break;
				}
			}
			catch (DataAccessException dae)
			{
				encoreSAPError = EncoreSAPIFError.EncoreFailure;
				statusMessage = Utility.FormatException(dae);
			}
			catch (SystemException se)
			{
				encoreSAPError = EncoreSAPIFError.UnknownError;
				statusMessage = Utility.FormatException(se);
			}

			return (encoreSAPError);
		}

		/// <summary>
		/// Returns the raw status integer that GetCompanyStatus casts to CompanyStatus. Both IDs go
		/// through ArgumentValidation.CheckForEmptyString before the query.
		/// </summary>
		public int CompanyExists(string soldToCompanyId, string shipToCompanyId)
		{
			//validates params
			ArgumentValidation.CheckForEmptyString(soldToCompanyId, "soldToCompanyID");
			ArgumentValidation.CheckForEmptyString(shipToCompanyId, "shipToCompanyID");

			int result = _ada.CompanyExists(soldToCompanyId, shipToCompanyId);

			return result;
		}


		public bool CheckForNamedCompany(string companyName)
		{
			ArgumentValidation.CheckForEmptyString(companyName, "companyName");

			bool result = _ada.NamedCompanyExists(companyName);

			return result;
		}

		/// <summary>
		/// The company is marked Active or Inactive.  This is the
		/// higher level of access whereby ALL patients who are tied
		/// to this company can use the system if a parent company tells
		/// us to turn ON access.  If the parent company is not to enable
		/// the system, no patients can access the database.  We only qualify on the 
		/// Ship to since if the Ship to is not active, it matters not 
		/// whether the sold to is active.
		/// </summary>
		/// <param name="ownedByCompanyID"></param>
		/// <returns></returns>
		public bool CompanyActive(int ownedByCompanyID)
		{
			bool result = _ada.CompanyActive(ownedByCompanyID);

			return result;
		}

		#region Referral Account
		/// <summary>
		/// Builds a referral company together with its users. It generates an admin username and
		/// password with a UserFacade from its own Factory call rather than the _uf field. It then
		/// asks the data layer for unique sold-to and ship-to IDs seeded from the company's own
		/// values and makes each user's Username unique. Finally it inserts everything through one
		/// data-access call and applies the feature set to the returned company ID. A
		/// SystemException at any step is rethrown as EncoreSystemException with the original
		/// message appended.
		/// </summary>
		public void CreateReferralAccount(Company company, IList<UserPersonProfile> users,
			out string adminUsername, out string adminPwd, int LCID)
		{
			try
			{
				UserFacade uf = UserFacade.Factory();
				adminUsername = uf.CreateCompanyAdminUsername(company.Name);
				adminPwd = UserManagement.CreateEnhancedRandomPassword();

				GetUniqueSoldToShipTo(company, company.SoldToCompanyId, company.ShipToCompanyId);
				// The profiles are changed in place, so the caller sees the adjusted usernames
				// after the call.
				foreach (UserPersonProfile user in users)
				{
					user.Username = uf.GetUniqueUsername(user.Username);
				}

				int companyID;
				_ada.CreateReferralAccount(company, users, adminUsername, adminPwd, LCID, out companyID);
				// This has to follow the insert, because companyID only exists once
				// CreateReferralAccount returns it.
				FeatureManager.SetCompanyFeatureSet(companyID, company.FeatureSetID);
			}
			catch (SystemException e)
			{
				throw new EncoreSystemException("Could not create referral account: " + e.Message, e);
			}
		}
		public void GetUniqueSoldToShipTo(Company company, string soldToSeed, string shipToSeed)
		{
			_ada.GetUniqueSoldToShipTo(company, soldToSeed, shipToSeed);
		}

		/// <summary>
		/// This and the agreement inserts below pass their arguments straight to the data layer,
		/// with no validation or exception wrapping.
		/// </summary>
		public void InsertReferralAccountCreationResult(string passPhrase, string initialUsername, string refResult)
		{
			_ada.InsertReferralAccountCreationResult(passPhrase, initialUsername, refResult);
		}

		public void InsertResupplyAgreement(DateTime dateAccepted, string digitalSignature, LicenseType agreementType,
			SRLicenseAgreedUser authorizedUser, string agreementText)
		{
			_ada.InsertResupplyAgreement(dateAccepted, digitalSignature, agreementType, authorizedUser, agreementText);
		}

		public void InsertAgreement(DateTime dateAccepted, string digitalSignature, LicenseType agreementType,
			string agreementText)
		{
			_ada.InsertAgreement(dateAccepted, digitalSignature, agreementType, agreementText);
		}

		public void InsertAgreement(string userName, DateTime dateAccepted, string digitalSignature,
			LicenseType agreementType, string agreementText)
		{
			_ada.InsertAgreement(userName, dateAccepted, digitalSignature, agreementType, agreementText);
		}

		#endregion

		#region SYSTEM MESSAGES
		/// <summary>
		/// Checks run in a fixed order and the first failure wins: null, empty message, message
		/// over 4000 characters (exactly 4000 passes), start day after end day, end day before
		/// today. Dates are compared by day only, so a start at 6 PM and an end at 8 AM on the same
		/// day pass. Any exception, such as one from a null Message, becomes UnknownError instead
		/// of propagating.
		/// </summary>
		private EncoreSAPIFError ValidateSystemMessage(SystemMessageData sysMsg)
		{
			try
			{
				if (sysMsg == null)
					return EncoreSAPIFError.NullParameter;

				// Message validation
				if (sysMsg.Message.Length == 0)
					return EncoreSAPIFError.SysMsg_MessageMissing;
				if (sysMsg.Message.Length > 4000)
					return EncoreSAPIFError.SysMsg_MessageTooLong;

				// Start Date vs End Date validation
				DateTime sd = sysMsg.StartDate;
				if (sd.Date > sysMsg.EndDate.Date)
					return EncoreSAPIFError.SysMsg_PeriodNegative;

				// End Date in the past validation
				if (sysMsg.EndDate.Date < DateTime.Now.Date)
					return EncoreSAPIFError.SysMsg_PeriodInThePast;
			}
			catch
			{
				return EncoreSAPIFError.UnknownError;
			}

			return EncoreSAPIFError.Success;	// Validation passed
		}

		public SystemMessageData GetSystemMessage()
		{
			try
			{
				ISystemMessagesDataAccess ada = (ISystemMessagesDataAccess)DIContext.GetObject("SystemMessagesDataAccess");
				// StartDate and EndDate are cut to midnight before returning, and any failure is
				// wrapped in EncoreException.
				SystemMessageData sysMsg = ada.GetSystemMessage();
				// Remove time from dates
				sysMsg.StartDate = sysMsg.StartDate.Date;
				sysMsg.EndDate = sysMsg.EndDate.Date;
				return sysMsg;
			}
			catch (System.Exception e)
			{
				throw new EncoreException("Could not get system message.", e);
			}
		}

		/// <summary>
		/// Validation errors come back as codes without touching the store, while failures after
		/// validation throw EncoreException.
		/// </summary>
		public EncoreSAPIFError CreateSystemMessage(SystemMessageData sysMsg)
		{
			{
				EncoreSAPIFError result = ValidateSystemMessage(sysMsg);	// Validation
				if (result != EncoreSAPIFError.Success)
					return result;
			}

			try
			{
				sysMsg.StartDate = sysMsg.StartDate.Date;
				sysMsg.EndDate = sysMsg.EndDate.Date;
				// Together with the next line this moves the end to 23:59 of its day; for example,
				// an end of 3 PM becomes midnight and then 11:59 PM on the same day, so the
				// message stays active through that day.
				sysMsg.EndDate = sysMsg.EndDate.AddHours(23); //wants to make whole day
				sysMsg.EndDate = sysMsg.EndDate.AddMinutes(59); //wants to make whole day

				ISystemMessagesDataAccess ada = (ISystemMessagesDataAccess)DIContext.GetObject("SystemMessagesDataAccess");
				ada.CreateSystemMessage(sysMsg);

				return EncoreSAPIFError.Success;
			}
			catch (System.Exception e)
			{
				throw new EncoreException("Could not create system message.", e);
			}
		}

		/// <summary>
		/// Returns Success or throws; it has no other result code.
		/// </summary>
		public EncoreSAPIFError DeleteSystemMessage()
		{
			try
			{
				ISystemMessagesDataAccess ada = (ISystemMessagesDataAccess)DIContext.GetObject("SystemMessagesDataAccess");
				ada.DeleteSystemMessage();
				return EncoreSAPIFError.Success;
			}
			catch (System.Exception e)
			{
				throw new EncoreException("Could not delete system message.", e);
			}
		}

		/// <summary>
		/// Unlike AckSystemMessage, a non-positive userId throws here rather than returning
		/// SysMsg_UserIdInvalid. The check sits outside the try, so that exception is not wrapped a
		/// second time.
		/// </summary>
		public string GetSystemMessage(int userId)
		{
			if (userId <= 0)
				throw new EncoreException(string.Format("Invalid parameter: userId ({0}).", userId.ToString()));
			try
			{
				ISystemMessagesDataAccess ada = (ISystemMessagesDataAccess)DIContext.GetObject("SystemMessagesDataAccess");
				return ada.GetSystemMessage(userId);
			}
			catch (System.Exception e)
			{
				throw new EncoreException(string.Format("Could not get system message for user id {0}.", userId.ToString()), e);
			}
		}

		/// <summary>
		/// Records the message as read for the user. Zero or negative IDs return
		/// SysMsg_UserIdInvalid, and data-access failures throw EncoreException.
		/// </summary>
		public EncoreSAPIFError AckSystemMessage(int userId)
		{
			if (userId <= 0)
				return EncoreSAPIFError.SysMsg_UserIdInvalid;
			try
			{
				ISystemMessagesDataAccess ada = (ISystemMessagesDataAccess)DIContext.GetObject("SystemMessagesDataAccess");
				ada.AckSystemMessage(userId);
				return EncoreSAPIFError.Success;
			}
			catch (System.Exception e)
			{
				throw new EncoreException(string.Format("Could not mark system message as read for user id {0}.", userId.ToString()), e);
			}
		}
		#endregion

		#region private methods

		/// <summary>
		/// The constructor is private, so instances come only from Factory, which supplies all
		/// three dependencies.
		/// </summary>
		private RIAdminFacade(IRIAdminDataAccess ada, FormsSecurityFacade sf, UserFacade uf)
		{
			_ada = ada;
			_sf = sf;
			_uf = uf;
		}

		private bool IsCompanyIDValid(string companyID)
		{
			// The single & evaluates both checks even when the length check fails; a valid ID has
			// 1 to 20 characters and must pass IsNumeric.
			bool valid = Validator.ValidateLength(companyID, 1, 20) & Validator.IsNumeric(companyID);
			return valid;
		}

		/// <summary>
		/// Company names allow 1 to 50 characters and must pass IsUnicode; CSR IDs below allow 1 to
		/// 10 and must pass IsAscii.
		/// </summary>
		private bool IsCompanyNameValid(string companyName)
		{
			bool valid = Validator.ValidateLength(companyName, 1, 50) & Validator.IsUnicode(companyName);
			return valid;
		}

		private bool IsCsrIDValid(string csrID)
		{
			bool valid = Validator.ValidateLength(csrID, 1, 10) & Validator.IsAscii(csrID);
			return valid;
		}

		private CompanyStatus GetCompanyStatus(string soldToCompanyID, string shipToCompanyID)
		{
			// This goes through the public CompanyExists, so empty IDs are rejected there as well,
			// after callers have already validated them.
			int compareResult = CompanyExists(soldToCompanyID, shipToCompanyID);
			return (CompanyStatus)compareResult;
		}
		#endregion

		/// <summary>
		/// Set once by the constructor: _ada serves the company, referral and agreement calls, _sf
		/// the password reset and unlock, and _uf username generation and user lookup.
		/// </summary>
		IRIAdminDataAccess _ada;
		FormsSecurityFacade _sf;
		UserFacade _uf;
	}
}
