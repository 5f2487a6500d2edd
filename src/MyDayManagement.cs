/*
 * Builds a role-dependent "My Day" navigation tree and passes patient, company, reminder,
 * notification, acknowledge and delete requests to one data-access object taken from the DI
 * container. A lazily created singleton holds that IMyDayDataAccess, and because the constructor
 * is private, callers must go through GetInstance. CreateNavigationDataSource appends nodes to a
 * flat list in creation order, CreateNavDataItem links each child to its parent, and the finished
 * list goes to the data layer by ref so it can fill in item counts. The other public methods
 * forward the caller's arguments with the principal's login name and, for acknowledge and delete,
 * its company id.
 */
using System;
using System.Collections.Generic;
using Encore.DAL.Interface;
using Encore.DataContainers;
using Encore.BL.Interface;
using Encore.DataContainers.Security;
using Encore.Exception;
using Encore.DI;
using Encore.DataContainers.Entity.EntitySettingDefinition;
using Encore.BL.Interface.Services;
using Encore.BL.Interface.DataTransferObjects;
using Encore.DataContainers.Entity;
using Encore.DataContainers.People;
using Encore.DataContainers.Communications;

namespace Encore.BL
{
  /// <summary>
  /// One instance is shared by every caller, and its only state is the data-access reference, so
  /// per-user data always arrives through method arguments.
  /// </summary>
  public class MyDayManagement
  {
    #region SingletonInfrastructure

    /// <summary>
    /// Serializes first-time creation so concurrent first callers cannot each construct an
    /// instance.
    /// </summary>
    private static object _singletonLock = new object();

    /// <summary>
    /// Stays null until a GetInstance call succeeds; nothing shown resets it afterwards.
    /// </summary>
    private static MyDayManagement _mdm = null;

    private MyDayManagement(
        IMyDayDataAccess myDayDataAccess)
    {
      // Kept for the lifetime of the singleton and used by every public method.
      mdda = myDayDataAccess;
    }

    /// <summary>
    /// Uses double-checked locking: a check without the lock, then a second check inside it. If
    /// creation fails, _mdm stays null, so the next call tries again.
    /// </summary>
    public static MyDayManagement GetInstance()
    {
      try
      {
        // Once the instance exists, this check lets calls return without taking the lock.
        if(_mdm == null)
        {
          lock(_singletonLock)
          {
            // Another thread may have created the instance while this one waited for the lock, so
            // the check is repeated.
            if(_mdm == null)
            {
              IMyDayDataAccess mdda;
              // If the registered object does not implement IMyDayDataAccess, the cast throws, and
              // the catch below wraps that exception.
              mdda = (IMyDayDataAccess)DIContext.GetObject("MyDayDataAccess");
              _mdm = new MyDayManagement(mdda);
            }
          }
        }
      }
      catch(System.Exception ex)
      {
        // Any exception from the container lookup or the constructor is rethrown as
        // DataAccessException, with the original kept as the inner exception.
        throw new DataAccessException("MyDayManagement::Factory could not connect to database", ex);
      }
      return _mdm;
    }
    #endregion

    #region Public Methods

    /// <summary>
    /// Creates the navigation ItemSource to bind the navigation tree.
    /// </summary>
    public IList<MyDayNavDataItem> CreateNavigationDataSource(
        PatientSearchType searchType,
        Encore.DataContainers.Security.EncorePrincipal user,
        Status status)
    {
      // get the user role 
      EncoreIdentity curUser = user.Identity as EncoreIdentity;
      // The identity must be an EncoreIdentity; otherwise the "as" cast yields null and reading
      // OfficeType throws NullReferenceException.
      OfficeTypes userType = curUser.OfficeType;

      // Only this one definition is requested, so the settings lookup resolves just the
      // PCMAcceptConnections value in effect for the company.
      IEnumerable<SettingDefinition> pcmAcceptConnectionsDef =
          new SettingDefinition[] {EntitySettingDefinitions.PCMAcceptConnections};

      // Uses the first matching setting. This requires the lookup to return a List<EntitySetting>
      // with at least one entry, or the cast or the index throws. The flag controls the
      // RECENTCONNECTION, MISSEDCONNECTION and OFFICE_OVERDUE nodes below.
      bool pcmAcceptConnections = ((List<EntitySetting>)AppConfigFacade.Factory().GetEntitySettingsInEffectForCompany(pcmAcceptConnectionsDef, user.EncoreIdentity.CompanyId).GetSettingsByDefinition(EntitySettingDefinitions.PCMAcceptConnections))[0].GetValue<bool>();
      // used to build a collection MyDayNavDataItem object that will be used
      // to create the Navigation Tree.
      IList<MyDayNavDataItem> dataSource = new List<MyDayNavDataItem>();

      // create the root node which is used for both the Office and Clinical Staff view
      MyDayNavDataItem root = CreateNavDataItem(MyDayNavItemType.MYDAY, null); dataSource.Add(root);

      // if the user is a clinician or provider the create the appropriate
      // nodes
      if(user.IsInRole(EncoreRoleType.Provider) || user.IsInRole(EncoreRoleType.Clinician))
      {
        // Sleep-lab providers and clinicians get reminders, patient notifications, my patients,
        // office visits and other, all under root.
        if (userType == OfficeTypes.SleepLab)
        {
          
          //Clinician's Reminders
          MyDayNavDataItem ClinicianReminders = CreateNavDataItem(MyDayNavItemType.CLINICIAN_REMINDERS, root);
          // The parent node goes into the list before its children, so the flat list follows tree
          // order.
          dataSource.Add(ClinicianReminders);
          dataSource.Add(CreateNavDataItem(MyDayNavItemType.CLINICIAN_OVERDUEREMINDERS, ClinicianReminders));
          dataSource.Add(CreateNavDataItem(MyDayNavItemType.CLINICIAN_TODAYSREMINDERS, ClinicianReminders));
          dataSource.Add(CreateNavDataItem(MyDayNavItemType.CLINICIAN_HMETESTEDREMINDERS, ClinicianReminders));
          dataSource.Add(CreateNavDataItem(MyDayNavItemType.CLINICIAN_ACKLAPREMINDERS, ClinicianReminders));
          dataSource.Add(CreateNavDataItem(MyDayNavItemType.CLINICIAN_FU4, ClinicianReminders));
          dataSource.Add(CreateNavDataItem(MyDayNavItemType.CLINICIAN_FU1, ClinicianReminders));
          dataSource.Add(CreateNavDataItem(MyDayNavItemType.CLINICIAN_FU2, ClinicianReminders));
          dataSource.Add(CreateNavDataItem(MyDayNavItemType.CLINICIAN_FU3, ClinicianReminders));
          dataSource.Add(CreateNavDataItem(MyDayNavItemType.CLINICIAN_ORDERSUPPLIES, ClinicianReminders));
          dataSource.Add(CreateNavDataItem(MyDayNavItemType.CLINICIAN_INSCOMPLIANCE, ClinicianReminders));
          dataSource.Add(CreateNavDataItem(MyDayNavItemType.CLINICIAN_INSAPPROVED, ClinicianReminders));
          dataSource.Add(CreateNavDataItem(MyDayNavItemType.CLINICIAN_DENIALRECD, ClinicianReminders));
          dataSource.Add(CreateNavDataItem(MyDayNavItemType.CLINICIAN_HMEDENIED, ClinicianReminders));
          dataSource.Add(CreateNavDataItem(MyDayNavItemType.CLINICIAN_EPWORTHREMINDERS, ClinicianReminders));
          dataSource.Add(CreateNavDataItem(MyDayNavItemType.CLINICIAN_RADADREMINDERS, ClinicianReminders));
          dataSource.Add(CreateNavDataItem(MyDayNavItemType.CLINICIAN_PRESCRIPTIONRENEWAL, ClinicianReminders));
          dataSource.Add(CreateNavDataItem(MyDayNavItemType.CLINICIAN_PATADHOC, ClinicianReminders));
          
          //Patient Notifications

          dataSource.Add(CreateNavDataItem(MyDayNavItemType.PATIENT_NOTIFICATIONS, root));

          // My Patients
          MyDayNavDataItem MyPatients = CreateNavDataItem(MyDayNavItemType.MYPATIENT,root);
          dataSource.Add(MyPatients);
          dataSource.Add(CreateNavDataItem(MyDayNavItemType.CLINICIAN_TOTALPATIENTS, MyPatients));
          dataSource.Add(CreateNavDataItem(MyDayNavItemType.CLINICIAN_RECENTLYADDED, MyPatients));
          dataSource.Add(CreateNavDataItem(MyDayNavItemType.CLINICIAN_REDALERT, MyPatients));
          dataSource.Add(CreateNavDataItem(MyDayNavItemType.CLINICIAN_YELLOWALERT, MyPatients));
          dataSource.Add(CreateNavDataItem(MyDayNavItemType.CLINICIAN_HMETESTED, MyPatients));
          // Connection-related nodes appear only when the company accepts PCM connections.
          if (pcmAcceptConnections)
          {
            dataSource.Add(CreateNavDataItem(MyDayNavItemType.CLINICIAN_RECENTCONNECTION, MyPatients));
          }
          dataSource.Add(CreateNavDataItem(MyDayNavItemType.CLINICIAN_AMBERALERT, MyPatients));
          if (pcmAcceptConnections)
          {
            dataSource.Add(CreateNavDataItem(MyDayNavItemType.CLINICIAN_MISSEDCONNECTION, MyPatients));
          }
          //Office Visits
            MyDayNavDataItem OfficeVisits = CreateNavDataItem(MyDayNavItemType.OFFICE_VISITS,root);
            dataSource.Add(OfficeVisits);
            dataSource.Add(CreateNavDataItem(MyDayNavItemType.OFFICE_COMPLETEPENDING, OfficeVisits));
            if (pcmAcceptConnections)
            {
                dataSource.Add(CreateNavDataItem(MyDayNavItemType.OFFICE_OVERDUE, OfficeVisits));
            }
            dataSource.Add(CreateNavDataItem(MyDayNavItemType.OFFICE_VISITSTODAY, OfficeVisits));
            dataSource.Add(CreateNavDataItem(MyDayNavItemType.CLINICIAN_OVERDUEVISITS, OfficeVisits));
            dataSource.Add(CreateNavDataItem(MyDayNavItemType.CLINICIAN_FU51, OfficeVisits));
          //other
            dataSource.Add(CreateNavDataItem(MyDayNavItemType.OTHER, root));
        }
      }
      // Supervisors are added to this check, so outside sleep labs they also get the
      // first-visit-under-30-days node.
      if (user.IsInRole(EncoreRoleType.Provider)|| user.IsInRole(EncoreRoleType.Clinician) || user.IsInRole(EncoreRoleType.Supervisor))
      {
          if (userType != OfficeTypes.SleepLab)
          {
              //less then 30 days
              dataSource.Add(CreateNavDataItem(MyDayNavItemType.CLINICIAN_FIRSTVISITLESS30, root));
          }
      }
      // if the user is a dme clinician then create nodes for the Office
      // view
      if(user.IsInRole(EncoreRoleType.DMEClinician) || user.IsInRole(EncoreRoleType.DMEUser))
      {
        // OFFICE_TASKS gets a null parent here, so it becomes a second top-level node beside root
        // instead of a child of it. A user with both DMEUser and DMEClinician gets both subtrees
        // under this single OFFICE_TASKS node.
        if (userType == OfficeTypes.SleepLab)
        {
          MyDayNavDataItem OfficeTasks = CreateNavDataItem(MyDayNavItemType.OFFICE_TASKS, null);
          dataSource.Add(OfficeTasks);
          // Two-role case: for a user with both roles, patientTasks is built here and OtherTasks
          // below, and both share the OfficeTasks parent.
          if (user.IsInRole(EncoreRoleType.DMEUser))
          {
            //Patient Tasks
            MyDayNavDataItem patientTasks = CreateNavDataItem(MyDayNavItemType.PATIENT_TASKS, OfficeTasks);
            dataSource.Add(patientTasks);
            dataSource.Add(CreateNavDataItem(MyDayNavItemType.OFFICE_PENDINGHMETEST, patientTasks));
            dataSource.Add(CreateNavDataItem(MyDayNavItemType.OFFICE_ACKNOWLEDGEMENTNEEDED, patientTasks));

          }
          if (user.IsInRole(EncoreRoleType.DMEClinician))
          {
            //Other Tasks
            MyDayNavDataItem OtherTasks = CreateNavDataItem(MyDayNavItemType.OTHER_TASKS, OfficeTasks);
            dataSource.Add(OtherTasks);
            dataSource.Add(CreateNavDataItem(MyDayNavItemType.OFFICE_DEFICIENTAPT, OtherTasks));
            dataSource.Add(CreateNavDataItem(MyDayNavItemType.OFFICE_TASKBACKLOG, OtherTasks));
            dataSource.Add(CreateNavDataItem(MyDayNavItemType.OFFICE_TASKCOMPLETE, OtherTasks));
            dataSource.Add(CreateNavDataItem(MyDayNavItemType.OFFICE_TASKTOBECOMPLETED, OtherTasks));
            dataSource.Add(CreateNavDataItem(MyDayNavItemType.OFFICE_WAITLIST, OtherTasks));
          }
        }
      }
      // This block needs a non-sleep-lab office, while the block above needs a sleep lab, so at
      // most one OFFICE_TASKS node is created between them.
      if(user.IsInRole(EncoreRoleType.Provider) || user.IsInRole(EncoreRoleType.Clinician) || user.IsInRole(EncoreRoleType.DMEClinician))
      {
        if (userType != OfficeTypes.SleepLab)
        {
          MyDayNavDataItem OfficeTasks = CreateNavDataItem(MyDayNavItemType.OFFICE_TASKS, null);
          dataSource.Add(OfficeTasks);
          MyDayNavDataItem PatientTasks = CreateNavDataItem(MyDayNavItemType.PATIENT_TASKS, OfficeTasks);
          dataSource.Add(PatientTasks);
          dataSource.Add(CreateNavDataItem(MyDayNavItemType.OFFICE_ACKNOWLEDGEMENTNEEDED, PatientTasks));
          dataSource.Add(CreateNavDataItem(MyDayNavItemType.OFFICE_PENDINGHMETEST, PatientTasks));
          dataSource.Add(CreateNavDataItem(MyDayNavItemType.OFFICE_PENDINGOSA, PatientTasks));
          dataSource.Add(CreateNavDataItem(MyDayNavItemType.OFFICE_FIRSTVISITPATIENTS, PatientTasks));

          //Insurance Tasks
          MyDayNavDataItem InsuranceTasks = CreateNavDataItem(MyDayNavItemType.OFFICE_INSURANCE, OfficeTasks);
          dataSource.Add(InsuranceTasks);
          //Intitial Visit
          MyDayNavDataItem initialVisit = CreateNavDataItem(MyDayNavItemType.OFFICE_INITIALVISIT, InsuranceTasks);
          dataSource.Add(initialVisit);
          dataSource.Add(CreateNavDataItem(MyDayNavItemType.OFFICE_STUDYNOTAPPROVED, initialVisit));
          dataSource.Add(CreateNavDataItem(MyDayNavItemType.OFFICE_STUDYAPPROVED, initialVisit));
          MyDayNavDataItem hme = CreateNavDataItem(MyDayNavItemType.OFFICE_HME, InsuranceTasks);
          dataSource.Add(hme);
          dataSource.Add(CreateNavDataItem(MyDayNavItemType.OFFICE_HMEAPPROVAL, hme));
          dataSource.Add(CreateNavDataItem(MyDayNavItemType.OFFICE_HMENA, hme));
          dataSource.Add(CreateNavDataItem(MyDayNavItemType.OFFICE_INCOMPLETEHME, hme));
          dataSource.Add(CreateNavDataItem(MyDayNavItemType.OFFICE_INCOMPLETEHME_EBGT0, hme));
          dataSource.Add(CreateNavDataItem(MyDayNavItemType.OFFICE_HMEPENDING, hme));
          dataSource.Add(CreateNavDataItem(MyDayNavItemType.OFFICE_DENIAL_RECEIVED, hme));
          dataSource.Add(CreateNavDataItem(MyDayNavItemType.OFFICE_REQUEST_FOR_INFORMATION, hme));
          dataSource.Add(CreateNavDataItem(MyDayNavItemType.OFFICE_NONCOMPLIANT_INSURERS, hme));
        }
      }

      // if the user is an office manager than create nodes for the office
      // view
      if (user.IsInRole(EncoreRoleType.OfficeAdmin) || user.IsInRole(EncoreRoleType.Supervisor) || user.IsInRole(EncoreRoleType.Clinician) || user.IsInRole(EncoreRoleType.Provider) || user.IsInRole(EncoreRoleType.Clerical) || user.IsInRole(EncoreRoleType.DMEClinician) || user.IsInRole(EncoreRoleType.DMEUser))
     { 
          // The node type comes from CPAPDeviceManagement instead of a fixed enum value. The node
          // is top-level and is added for any of the seven listed roles.
          MyDayNavDataItem DevicesOffice = CreateNavDataItem(CPAPDeviceManagement.Get().GetMyDayOfficeNavItemType(), null);
          dataSource.Add(DevicesOffice);
      
      }
      // Office admins, supervisors and clerical staff. Outside sleep labs they get three
      // recent-activity nodes under root. In sleep labs they get a reduced patient and visit view.
      if(user.IsInRole(EncoreRoleType.OfficeAdmin)|| user.IsInRole(EncoreRoleType.Supervisor) || user.IsInRole(EncoreRoleType.Clerical))
      {
        if (userType != OfficeTypes.SleepLab)
        {
          //response
          dataSource.Add(CreateNavDataItem(MyDayNavItemType.RECENT_RESPONSE, root));
          //Alerts
          dataSource.Add(CreateNavDataItem(MyDayNavItemType.RECENT_ALERT, root));
          //Notification
          dataSource.Add(CreateNavDataItem(MyDayNavItemType.RECENT_NOTIFICATION, root));
        }
        else
        {
          //Patient Notifications
          dataSource.Add(CreateNavDataItem(MyDayNavItemType.PATIENT_NOTIFICATIONS, root));
          //Office Visits
          MyDayNavDataItem OfficeVisits = CreateNavDataItem(MyDayNavItemType.OFFICE_VISITS, root);
          dataSource.Add(OfficeVisits);
          dataSource.Add(CreateNavDataItem(MyDayNavItemType.OFFICE_VISITSTODAY, OfficeVisits));
          dataSource.Add(CreateNavDataItem(MyDayNavItemType.CLINICIAN_OVERDUEVISITS, OfficeVisits));
          
          //Alerts
          dataSource.Add(CreateNavDataItem(MyDayNavItemType.RECENT_ALERT, root));

          // My Patients
          MyDayNavDataItem MyPatients = CreateNavDataItem(MyDayNavItemType.MYPATIENT, root);
          dataSource.Add(MyPatients);
          dataSource.Add(CreateNavDataItem(MyDayNavItemType.CLINICIAN_TOTALPATIENTS, MyPatients));
          dataSource.Add(CreateNavDataItem(MyDayNavItemType.CLINICIAN_REDALERT, MyPatients));
          dataSource.Add(CreateNavDataItem(MyDayNavItemType.CLINICIAN_YELLOWALERT, MyPatients));
          dataSource.Add(CreateNavDataItem(MyDayNavItemType.CLINICIAN_HMETESTED, MyPatients));
          if (pcmAcceptConnections)
          {
            dataSource.Add(CreateNavDataItem(MyDayNavItemType.CLINICIAN_RECENTCONNECTION, MyPatients));
          }
          dataSource.Add(CreateNavDataItem(MyDayNavItemType.CLINICIAN_AMBERALERT, MyPatients));
          if (pcmAcceptConnections)
          {
            dataSource.Add(CreateNavDataItem(MyDayNavItemType.CLINICIAN_MISSEDCONNECTION, MyPatients));
          }
        }
      }
      
      // get the item counts for the MyDash Navigation
      mdda.GetItemCounts(searchType,user.Identity.Name, ref dataSource, status);
      
      // Because dataSource is passed by ref, this returns whatever list GetItemCounts left in the
      // variable, not necessarily the one built above.
      return dataSource;
    }//method

    /// <summary>
    /// ID is the enum's integer value and Value is its name, so MyDayNavItemType.MYDAY gives Value
    /// "MYDAY". With a null parent, ParentID keeps its default. The node is not added to any list,
    /// so the caller must add it to dataSource.
    /// </summary>
    private MyDayNavDataItem CreateNavDataItem(MyDayNavItemType id, MyDayNavDataItem parent)
    {
      MyDayNavDataItem retVal = new MyDayNavDataItem();

      retVal.ID = (int)id;
      retVal.Value =  id.ToString();

      if (parent != null)
      {
        retVal.ParentID = parent.ID;
        // The node is appended to the parent's Children, which keeps the linked tree in step with
        // the flat list. The parent must have been created before this call.
        parent.Children.Add(retVal);
      }

      retVal.Parent = parent;



      return retVal;
    }//method

    public IList<MyDayPatientInfo> GetPatientList(
        IList<MyDayNavItemType> itemTypes,
        PatientSearchType st,
        Encore.DataContainers.Security.EncorePrincipal currentUser,
        Status status,
        int page,
        int pageSize,
        string orderBy,
        string sortOrder,
        out int recordCount)
    {
       // Paging and sort arguments go through unchanged. recordCount is whatever the data layer
       // reports, presumably the total before paging.
       return mdda.GetPatientList(itemTypes, st, currentUser.Identity.Name, status, page, pageSize, orderBy, sortOrder, out recordCount);
    }
    
    public IList<MyDayCompanyItem> GetCompanyItems(
        IList<MyDayNavItemType> itemTypes,
        PatientSearchType st,
        Encore.DataContainers.Security.EncorePrincipal currentUser,
        Status status,
        int cultureLCID,
        int page,
        int pageSize,
        string orderBy,
        string sortOrder,
        out int recordCount)
    {
      // Same as GetPatientList, plus cultureLCID, which the data layer receives for
      // culture-dependent output.
      return mdda.GetCompanyItems(itemTypes, st, currentUser.Identity.Name, status, cultureLCID, page, pageSize, orderBy, sortOrder, out recordCount);
    }

    public IList<MyDayItemDetailCount> GetDetailTotals(
        IList<MyDayNavItemType> itemTypes,
        Status status,
        Encore.DataContainers.Security.EncorePrincipal currentUser,
        int patientID)
    {
      // Totals are filtered by the given item types and patient, and scoped to the current user's
      // login name.
      return mdda.GetDetailTotals(itemTypes, status, currentUser.Identity.Name, patientID);
    }
    // Get Reminders
    public IList<Reminder> GetRemindersDetail(
        Status status,
        Encore.DataContainers.Security.EncorePrincipal currentUser,
        int patientID)
    {
      // Returns the reminders for one patient as seen by the current user, with no item-type
      // filter.
      return mdda.GetRemindersDetail(status, currentUser.Identity.Name, patientID);
    }

    public IList<PatientNotification> GetNotificationsDetail(
      MyDayNavItemType navType,
      Status status,
      Encore.DataContainers.Security.EncorePrincipal currentUser,
      int patientID)
    {
      // Unlike the reminder lookup, this one filters by a single navigation type.
      return mdda.GetNotificationsDetail(navType, status, currentUser.Identity.Name, patientID);
    }

    /// <summary>
    /// Acknowledes a single patient, this is driven from either the patient Lists or the Reminder
    /// Detail list.
    /// </summary>
    public void AcknowledgeByPatient(
        IList<MyDayNavItemType> itemTypes,
        Status status,
        Encore.DataContainers.Security.EncorePrincipal currentUser,
        int patientID)
    {
      // Uses a direct cast, so a non-EncoreIdentity throws InvalidCastException here rather than
      // yielding null. The company id scopes the acknowledgement along with the user name.
      mdda.AcknowledgeByPatient(
          itemTypes, 
          status,
          currentUser.Identity.Name,
          ((EncoreIdentity)currentUser.Identity).CompanyId,
          patientID);
    }

    public void DeleteByPatient(
      IList<MyDayNavItemType> itemTypes,
      Status status,
      Encore.DataContainers.Security.EncorePrincipal currentUser,
      int patientID)
    {
      // Same arguments and cast as AcknowledgeByPatient, but the data layer deletes the matching
      // items instead of acknowledging them.
      mdda.DeleteByPatient(
        itemTypes,
        status,
        currentUser.Identity.Name,
        ((EncoreIdentity)currentUser.Identity).CompanyId,
        patientID);
    }

    #endregion

    /// <summary>
    /// Assigned only in the constructor, so it stays the instance obtained during the single
    /// creation in GetInstance.
    /// </summary>
    private IMyDayDataAccess mdda;
  }//class

}//namespace
