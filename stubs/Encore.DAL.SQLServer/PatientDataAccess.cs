// Stands in for the SQL Server data tier (Encore.DAL.SQLServer): stores and reads patients, their
// assignments, searches, interactions, contacts, notes, questionnaires, photo, trial and EDI
// status in the in-memory database (Database.Patient.cs).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Encore.DAL.Interface;
using Encore.DataContainers;
using Encore.DataContainers.BusinessUnits;
using Encore.DataContainers.Communications;
using Encore.DataContainers.CustomQuestionnaire;
using Encore.DataContainers.People;
using Encore.DataContainers.Security;
using Encore.DataContainers.Settings;

namespace Encore.DAL.SQLServer
{
    /// <summary>
    /// Data access of patients. A patient's id is the id of its person. What a caller gets is a
    /// copy; what it passes in is copied before it is stored.
    /// </summary>
    public class PatientDataAccess : IPatientDataAccess
    {
        private static Database Db
        {
            get { return Database.Current; }
        }

        #region Row helpers

        internal static PatientRow Row(int patientId)
        {
            return Db.Patients.FirstOrDefault(r => r.Id == patientId);
        }

        private static PatientRow RowByGuid(Guid guid)
        {
            return Db.Patients.FirstOrDefault(r => r.Patient.GUID == guid);
        }

        /// <summary>"Last, First" of a patient.</summary>
        internal static string FullName(PatientRow row)
        {
            Person person = row.Patient.AssociatedPerson;
            return person.LastName + ", " + person.FirstName;
        }

        /// <summary>The company of the patient, or 0 for an unknown patient.</summary>
        internal static int CompanyIdOfPatient(int patientId)
        {
            PatientRow row = Row(patientId);
            return row == null ? 0 : row.CompanyId;
        }

        /// <summary>"Last, First" of the patient, or null for an unknown patient.</summary>
        internal static string NameOfPatient(int patientId)
        {
            PatientRow row = Row(patientId);
            return row == null ? null : FullName(row);
        }

        private static int PersonId(Physician physician)
        {
            return physician == null || physician.AssociatedPerson == null ? 0 : physician.AssociatedPerson.Id;
        }

        private static int PersonId(ClinicalUser user)
        {
            return user == null || user.AssociatedPerson == null ? 0 : user.AssociatedPerson.Id;
        }

        private static int OfficeId(Office office)
        {
            return office == null ? 0 : office.Id;
        }

        /// <summary>A copy of a patient with its person, offices, clinician and physicians copied too.</summary>
        private static Patient Clone(Patient patient)
        {
            Patient copy = Database.Copy(patient);
            copy.AssociatedPerson = ClonePerson(patient.AssociatedPerson);
            copy.DmeOffice = Database.Copy(patient.DmeOffice);
            copy.SleepLab = Database.Copy(patient.SleepLab);
            copy.PrimaryClinician = Database.Copy(patient.PrimaryClinician);
            if (copy.PrimaryClinician != null)
            {
                copy.PrimaryClinician.AssociatedPerson = ClonePerson(patient.PrimaryClinician.AssociatedPerson);
            }
            copy.SleepDoc = ClonePhysician(patient.SleepDoc);
            copy.Pcp = ClonePhysician(patient.Pcp);
            copy.PatientGroups = new List<PatientGroup>();
            return copy;
        }

        private static Physician ClonePhysician(Physician physician)
        {
            Physician copy = Database.Copy(physician);
            if (copy != null)
            {
                copy.AssociatedPerson = ClonePerson(physician.AssociatedPerson);
                copy.GroupPractice = Database.Copy(physician.GroupPractice);
            }
            return copy;
        }

        /// <summary>A copy of a person with its office and contact methods copied too.</summary>
        private static Person ClonePerson(Person person)
        {
            Person copy = Database.Copy(person);
            if (copy != null)
            {
                copy.PersonsOffice = Database.Copy(person.PersonsOffice);
                if (person.ContactMethods != null)
                {
                    copy.ContactMethods = new ContactMethodCollection();
                    foreach (ContactMethodTypes type in Enum.GetValues(typeof(ContactMethodTypes)))
                    {
                        copy.ContactMethods.SetValue(type, person.ContactMethods.GetValue(type));
                    }
                }
            }
            return copy;
        }

        /// <summary>
        /// The stored patient as a caller gets it: a copy, its offices read from Offices, its clinician,
        /// sleep doctor and PCP from the users and physicians.
        /// </summary>
        private static Patient Read(PatientRow row)
        {
            Patient patient = Clone(row.Patient);
            patient.DmeOffice = ReadOffice(patient.DmeOffice);
            patient.SleepLab = ReadOffice(patient.SleepLab);
            PatientDataAccess people = new PatientDataAccess();
            patient.PrimaryClinician = people.GetClinicianByPatientID(row.Id) ?? patient.PrimaryClinician;
            patient.SleepDoc = people.GetSleepDoctorByPatientId(row.Id) ?? patient.SleepDoc;
            Database.PhysicianRow pcp = Db.Physicians.FirstOrDefault(p => p.Id == row.PcpId);
            patient.Pcp = pcp == null ? patient.Pcp : AppConfigDataAccess.ToPhysician(pcp);
            return patient;
        }

        private static Office ReadOffice(Office office)
        {
            Office row = office == null ? null : OfficeDataAccess.OfficeRow(office.Id);
            return row == null ? office : OfficeDataAccess.ReadOffice(row);
        }

        private static PersonData ToPersonData(Person person)
        {
            return new PersonData
            {
                Id = person.Id, GUID = person.GUID, Title = person.Title, FirstName = person.FirstName,
                MiddleName = person.MiddleName, LastName = person.LastName,
                FirstNamePronunication = person.FirstNamePronunciation, LastNamePronunication = person.LastNamePronunciation
            };
        }

        /// <summary>Stores the patient's copy and assignments in the row (replacing, never changing in place).</summary>
        private static void Fill(PatientRow row, Patient patient)
        {
            row.Patient = Clone(patient);
            row.ClinicianId = PersonId(patient.PrimaryClinician);
            row.SleepDoctorId = PersonId(patient.SleepDoc);
            row.PcpId = PersonId(patient.Pcp);
            int index = Db.Persons.FindIndex(p => p.Id == patient.AssociatedPerson.Id);
            if (index >= 0)
            {
                Db.Persons[index] = ToPersonData(patient.AssociatedPerson);
            }
            else
            {
                Db.Persons.Add(ToPersonData(patient.AssociatedPerson));
            }
        }

        /// <summary>
        /// Whether the user may read the patient: users of the patient's company, users assigned to
        /// the patient and users of the patient's sleep lab may; others may not.
        /// </summary>
        private static AccessLevelTypes Access(string userName, PatientRow row)
        {
            UserRow user = UserDataAccess.UserByName(userName);
            if (user == null || row == null)
            {
                return AccessLevelTypes.None;
            }
            if (user.CompanyId == row.CompanyId ||
                Db.UserPatients.Any(a => a.PatientId == row.Id && a.UserId == user.Id) ||
                (user.OfficeId != 0 && OfficeId(row.Patient.SleepLab) == user.OfficeId))
            {
                return AccessLevelTypes.Read;
            }
            return AccessLevelTypes.None;
        }

        private static List<GenericListItem> ListItems(IEnumerable<PatientRow> rows)
        {
            return rows.OrderBy(FullName, StringComparer.OrdinalIgnoreCase)
                .Select(r => new GenericListItem(r.Id, FullName(r)))
                .ToList();
        }

        #endregion

        #region Patients

        public int InsertPatient(Patient patient)
        {
            return InsertPatient(patient, Database.CurrentIdentity == null ? null : Database.CurrentIdentity.Name, 0);
        }

        /// <summary>
        /// Stores the patient and its person: the new person id becomes PatientID and
        /// AssociatedPerson.Id. The company is the one given, else the DME office's, else the
        /// signed-in user's. A new patient is active.
        /// </summary>
        public int InsertPatient(Patient patient, string userName, int companyId)
        {
            int id = Db.NextIdentity("Persons");
            patient.PatientID = id;
            patient.AssociatedPerson.Id = id;
            if (patient.GUID == Guid.Empty)
            {
                patient.GUID = patient.AssociatedPerson.GUID != Guid.Empty ? patient.AssociatedPerson.GUID : Guid.NewGuid();
            }
            patient.AssociatedPerson.GUID = patient.GUID;
            if (companyId == 0)
            {
                Office office = OfficeDataAccess.OfficeRow(OfficeId(patient.DmeOffice));
                companyId = office != null ? OfficeDataAccess.CompanyIdOf(office) : Database.CurrentCompanyId;
            }
            PatientRow row = new PatientRow { CompanyId = companyId, Active = true, CreatedBy = userName };
            Fill(row, patient);
            Db.Patients.Add(row);
            return id;
        }

        public void UpdatePatient(Patient patient)
        {
            PatientRow row = Row(patient.PatientID);
            if (row != null)
            {
                Fill(row, patient);
            }
        }

        public void ActivatePatient(int patientId, bool active)
        {
            PatientRow row = Row(patientId);
            if (row != null)
            {
                row.Active = active;
            }
        }

        /// <summary>The patient, or null when it is unknown or the user has no access to it.</summary>
        public Patient GetPatientDetail(int patientId, string userName)
        {
            PatientRow row = Row(patientId);
            return Access(userName, row) == AccessLevelTypes.None ? null : Read(row);
        }

        public AccessLevelCarrier<Patient> GetPatientDetailWAccessLvl(int patientId, string userName)
        {
            PatientRow row = Row(patientId);
            AccessLevelTypes access = Access(userName, row);
            return new AccessLevelCarrier<Patient>(access == AccessLevelTypes.None ? null : Read(row), access);
        }

        public AccessLevelTypes GetUserAccessLevelByPatientID(string username, int patientId)
        {
            return Access(username, Row(patientId));
        }

        public PatientDemographics GetPatientDemographics(int patientId)
        {
            PatientRow row = Row(patientId);
            if (row == null)
            {
                return null;
            }
            return new PatientDemographics
            {
                PatientID = row.Id, ClinicianID = row.ClinicianId, SleepDoctorID = row.SleepDoctorId, PcpID = row.PcpId
            };
        }

        /// <summary>Whether a patient of the user's company has the government id.</summary>
        public bool PatientExists(string govtID, string userName, out Patient patient)
        {
            int companyId = UserDataAccess.CompanyIdOfUser(userName);
            PatientRow row = Db.Patients.FirstOrDefault(r => r.CompanyId == companyId &&
                !String.IsNullOrEmpty(govtID) && String.Equals(r.Patient.GovtID, govtID, StringComparison.OrdinalIgnoreCase));
            patient = row == null ? null : Read(row);
            return row != null;
        }

        public bool GetPatientByGUID(Guid patientGUID)
        {
            return RowByGuid(patientGUID) != null;
        }

        public bool DoesPatientGuidExistByCompany(Guid patientGUID, int companyId)
        {
            return Db.Patients.Any(r => r.Patient.GUID == patientGUID && r.CompanyId == companyId);
        }

        public int GetPatientIDByPatientUUID(string patientUUID)
        {
            PatientRow row = Db.Patients.FirstOrDefault(r => !String.IsNullOrEmpty(patientUUID) && r.Patient.CompanyPatientId == patientUUID);
            return row == null ? 0 : row.Id;
        }

        public int GetPatientIDByGuid(Guid patientGuid)
        {
            PatientRow row = RowByGuid(patientGuid);
            return row == null ? 0 : row.Id;
        }

        public Guid GetPatientGUIDByID(int patientID)
        {
            PatientRow row = Row(patientID);
            return row == null ? Guid.Empty : row.Patient.GUID;
        }

        public int GetPatientCompanyId(int patientId)
        {
            return CompanyIdOfPatient(patientId);
        }

        public int GetPatientStartOfDayHour(int patientId)
        {
            PatientRow row = Row(patientId);
            return row == null ? 0 : row.StartOfDayHour;
        }

        /// <summary>The start-of-day hour, the time-zone offset of the patient's office and the clinician's user name.</summary>
        public void GetPatientDetailsForNotifications(int patientId, ref int startOfDayHour, ref double tzOffset, ref string clinicianUserName)
        {
            PatientRow row = Row(patientId);
            if (row == null)
            {
                return;
            }
            startOfDayHour = row.StartOfDayHour;
            tzOffset = OfficeDataAccess.ZoneOfOffice(OfficeId(row.Patient.DmeOffice)).TimeZoneOffset;
            UserRow clinician = Db.Users.FirstOrDefault(u => u.Id == row.ClinicianId);
            clinicianUserName = clinician == null ? null : clinician.UserName;
        }

        /// <summary>The patient's clinician: a user, else a clinician of the company's list; null for none.</summary>
        public ClinicalUser GetClinicianByPatientID(int patientID)
        {
            PatientRow row = Row(patientID);
            if (row == null || row.ClinicianId == 0)
            {
                return null;
            }
            UserRow user = Db.Users.FirstOrDefault(u => u.Id == row.ClinicianId);
            if (user != null)
            {
                return new ClinicalUser { AssociatedPerson = user.ToProfile().WhoAmI };
            }
            Database.ClinicianRow clinician = Db.Clinicians.FirstOrDefault(c => c.Id == row.ClinicianId);
            if (clinician == null)
            {
                return null;
            }
            return new ClinicalUser
            {
                ExternalId = clinician.ExternalId,
                AssociatedPerson = new Person { Id = clinician.Id, GUID = clinician.Guid, FirstName = clinician.FirstName, LastName = clinician.LastName }
            };
        }

        public Physician GetSleepDoctorByPatientId(int patientId)
        {
            PatientRow row = Row(patientId);
            Database.PhysicianRow physician = row == null ? null : Db.Physicians.FirstOrDefault(p => p.Id == row.SleepDoctorId);
            return physician == null ? null : AppConfigDataAccess.ToPhysician(physician);
        }

        public int GetPatientEDIStatus(Guid patientGUID)
        {
            PatientRow row = RowByGuid(patientGUID);
            return row == null ? 0 : row.EDIStatus;
        }

        public void UpdatePatientUsageScore(int patientId, int usageDays, float usagePercent)
        {
            PatientRow row = Row(patientId);
            if (row != null)
            {
                row.UsageDays = usageDays;
                row.UsagePercent = usagePercent;
            }
        }

        /// <summary>The stored photo (PNG bytes), or null.</summary>
        public object GetPatientPhoto(int patientId)
        {
            PatientRow row = Row(patientId);
            return row == null || row.Photo == null ? null : row.Photo.Clone();
        }

        public void SetPatientPhoto(int patientId, byte[] photo)
        {
            PatientRow row = Row(patientId);
            if (row != null)
            {
                row.Photo = photo == null ? null : (byte[])photo.Clone();
            }
        }

        /// <summary>Stores the photo of a patient of the company.</summary>
        public void SetPatientPhoto(int patientId, byte[] photo, string userName, int companyId)
        {
            PatientRow row = Row(patientId);
            if (row != null && row.CompanyId == companyId)
            {
                SetPatientPhoto(patientId, photo);
            }
        }

        #endregion

        #region Assignments and groups

        public void AssignPatientToUser(int patientId, int userId)
        {
            AssignPatientToUser(patientId, userId, Database.CurrentIdentity == null ? null : Database.CurrentIdentity.Name);
        }

        public void AssignPatientToUser(int patientId, int userId, string userName)
        {
            if (!Db.UserPatients.Any(a => a.PatientId == patientId && a.UserId == userId))
            {
                Db.UserPatients.Add(new Database.UserPatientRow { PatientId = patientId, UserId = userId, CreatedBy = userName });
            }
        }

        public void UnassignAllUsersFromPatient(int patientId)
        {
            Db.UserPatients.RemoveAll(a => a.PatientId == patientId);
        }

        /// <summary>Moves the patient's assignment, and its clinician, sleep doctor or PCP role, from one person to another.</summary>
        public void TransferPatient(int patientId, int fromUid, int toUid)
        {
            if (Db.UserPatients.RemoveAll(a => a.PatientId == patientId && a.UserId == fromUid) > 0)
            {
                AssignPatientToUser(patientId, toUid);
            }
            PatientRow row = Row(patientId);
            if (row != null)
            {
                Patient patient = Clone(row.Patient);
                if (row.ClinicianId == fromUid) patient.PrimaryClinician.AssociatedPerson.Id = toUid;
                if (row.SleepDoctorId == fromUid) patient.SleepDoc.AssociatedPerson.Id = toUid;
                if (row.PcpId == fromUid) patient.Pcp.AssociatedPerson.Id = toUid;
                Fill(row, patient);
            }
        }

        /// <summary>The patient's groups within the user's company, by name.</summary>
        public IList<PatientGroup> GetPatientGroups(int patientId, string userName)
        {
            int companyId = UserDataAccess.CompanyIdOfUser(userName);
            return Db.PatientGroupAssignments
                .Where(a => a.PatientId == patientId && a.CompanyId == companyId)
                .Join(Db.PatientGroups, a => a.PatientGroupId, g => g.Id, (a, g) => g)
                .OrderBy(g => g.Name, StringComparer.OrdinalIgnoreCase)
                .Select(g => new PatientGroup { ID = g.Id, Name = g.Name, Description = g.Description })
                .ToList();
        }

        public void UpdatePatientGroupAssignment(int companyId, int patientId, IList<int> patientGroupIds)
        {
            Db.PatientGroupAssignments.RemoveAll(a => a.CompanyId == companyId && a.PatientId == patientId);
            foreach (int groupId in patientGroupIds.Distinct())
            {
                Db.PatientGroupAssignments.Add(new Database.PatientGroupAssignmentRow { CompanyId = companyId, PatientId = patientId, PatientGroupId = groupId });
            }
        }

        public IList<GenericListItem> GetPatientsAssignedToSleepLab(int sleepLabId)
        {
            return ListItems(Db.Patients.Where(r => OfficeId(r.Patient.SleepLab) == sleepLabId));
        }

        public IList<GenericListItem> GetPatientsAssignedToOffice(int officeId)
        {
            return ListItems(Db.Patients.Where(r => OfficeId(r.Patient.DmeOffice) == officeId));
        }

        /// <summary>The patients of the signed-in user's company.</summary>
        public IList<GenericListItem> GetPatientsAssignedToCompany()
        {
            int companyId = Database.CurrentCompanyId;
            return ListItems(Db.Patients.Where(r => r.CompanyId == companyId));
        }

        /// <summary>The patients whose sleep doctor or primary care physician the physician is.</summary>
        public IList<GenericListItem> GetPatientsAssignedToPhysician(int physicianID)
        {
            return ListItems(Db.Patients.Where(r => r.SleepDoctorId == physicianID || r.PcpId == physicianID));
        }

        public IList<GenericListItem> GetPatientsAssignedToInsuranceProvider(int insProvID)
        {
            return ListItems(Db.Patients.Where(r => Db.PatientInsurances.Any(i => i.PatientId == r.Id && i.InsuranceProviderId == insProvID)));
        }

        #endregion

        #region Searches and lists

        /// <summary>
        /// The signed-in user's company's patients whose searched field (searchType) starts with
        /// the filter value, narrowed to active or inactive ones by the filter type.
        /// </summary>
        private static IEnumerable<PatientRow> ListRows(PatientSearchType searchType, FilterType filterType, string filterValue)
        {
            int companyId = Database.CurrentCompanyId;
            return Db.Patients.Where(r => r.CompanyId == companyId &&
                (filterType == FilterType.All || r.Active == (filterType == FilterType.Active)) &&
                (String.IsNullOrEmpty(filterValue) || (SearchField(r, searchType) ?? "").StartsWith(filterValue, StringComparison.OrdinalIgnoreCase)));
        }

        private static string SearchField(PatientRow row, PatientSearchType searchType)
        {
            switch (searchType)
            {
                case PatientSearchType.LastName:
                    return row.Patient.AssociatedPerson.LastName;
                default:
                    throw new System.ArgumentOutOfRangeException("searchType");
            }
        }

        private static IEnumerable<PatientUsage> SortUsage(IEnumerable<PatientUsage> rows, string orderBy, string sortOrder)
        {
            Func<PatientUsage, object> key;
            switch ((orderBy ?? "FullName").ToLowerInvariant())
            {
                case "patientid": key = u => u.PatientID; break;
                case "usagedays": key = u => u.UsageDays; break;
                case "usagepercent": key = u => u.UsagePercent; break;
                default: key = u => u.FullName.ToUpperInvariant(); break;
            }
            return Database.Descending(sortOrder) ? rows.OrderByDescending(key) : rows.OrderBy(key);
        }

        public IList<PatientUsage> GetPatientList(PatientSearchType searchType, FilterType filterType, string filterValue,
            int page, int resultsPerPage, string orderBy, string sortOrder, out int recordCount)
        {
            List<PatientUsage> rows = ListRows(searchType, filterType, filterValue)
                .Select(r => new PatientUsage { PatientID = r.Id, FullName = FullName(r), UsageDays = r.UsageDays, UsagePercent = r.UsagePercent })
                .ToList();
            recordCount = rows.Count;
            return Database.Page(SortUsage(rows, orderBy, sortOrder), page, resultsPerPage);
        }

        public IList<PatientUsage> GetPatientList(PatientSearchType searchType, FilterType filterType, string filterValue,
            int page, int resultsPerPage, string orderBy, string sortOrder, bool calculatePageCount, ref int pageCount, ref int recordCount)
        {
            IList<PatientUsage> rows = GetPatientList(searchType, filterType, filterValue, page, resultsPerPage, orderBy, sortOrder, out recordCount);
            if (calculatePageCount)
            {
                pageCount = Database.PageCount(recordCount, resultsPerPage);
            }
            return rows;
        }

        /// <summary>The patients the user may see, by name.</summary>
        public List<GenericListItem> GetPatientList(string username)
        {
            return ListItems(Db.Patients.Where(r => Access(username, r) != AccessLevelTypes.None));
        }

        /// <summary>The patients of the user's company.</summary>
        public List<PatientSearchResults> SearchInternalPatients(PatientSearchType searchType, UserPersonProfile thisUser, int page, int pageSize,
            GridView gridView, int culture, bool calculatePageCount, ref int results, IList<string> visibleColumns)
        {
            int companyId = UserDataAccess.CompanyIdOfUser(thisUser.Username);
            return Search(Db.Patients.Where(r => r.CompanyId == companyId), searchType, page, pageSize, culture, calculatePageCount, ref results);
        }

        /// <summary>
        /// The patients an outside user (sleep lab, physician) is linked to: assigned to the user,
        /// having the user as sleep doctor or PCP, or sent to the user's sleep lab.
        /// </summary>
        public List<PatientSearchResults> SearchExternalPatients(PatientSearchType searchType, UserPersonProfile thisUser, int page, int pageSize,
            GridView gridView, int culture, bool calculatePageCount, ref int results, IList<string> visibleColumns)
        {
            int userId = thisUser.WhoAmI.Id;
            int officeId = OfficeId(thisUser.WhoAmI.PersonsOffice);
            IEnumerable<PatientRow> rows = Db.Patients.Where(r =>
                Db.UserPatients.Any(a => a.PatientId == r.Id && a.UserId == userId) ||
                r.SleepDoctorId == userId || r.PcpId == userId ||
                (officeId != 0 && OfficeId(r.Patient.SleepLab) == officeId));
            return Search(rows, searchType, page, pageSize, culture, calculatePageCount, ref results);
        }

        /// <summary>Sorts by the searched field (then first name) in the culture given, pages, and counts when asked.</summary>
        private static List<PatientSearchResults> Search(IEnumerable<PatientRow> rows, PatientSearchType searchType, int page, int pageSize,
            int culture, bool calculatePageCount, ref int results)
        {
            StringComparer comparer = culture > 0 ? StringComparer.Create(new CultureInfo(culture), true) : StringComparer.OrdinalIgnoreCase;
            List<PatientRow> found = rows
                .OrderBy(r => SearchField(r, searchType) ?? "", comparer)
                .ThenBy(r => r.Patient.AssociatedPerson.FirstName ?? "", comparer)
                .ToList();
            if (calculatePageCount)
            {
                results = found.Count;
            }
            return Database.Page(found, page, pageSize).Select(r => new PatientSearchResults
            {
                PatientID = r.Id, FirstName = r.Patient.AssociatedPerson.FirstName, LastName = r.Patient.AssociatedPerson.LastName,
                CompanyPatientId = r.Patient.CompanyPatientId, Active = r.Active
            }).ToList();
        }

        /// <summary>The signed-in user's company's physicians whose name holds the filter, with their patient counts.</summary>
        public IList<PhysicianSearchResult> GetPatientPhysicianSearchResults(string filterValue, int page, int resultsPerPage,
            string orderBy, string sortOrder, out int pageCount)
        {
            int companyId = Database.CurrentCompanyId;
            List<PhysicianSearchResult> found = Db.Physicians
                .Where(p => p.CompanyId == companyId && (Database.Contains(p.LastName, filterValue) || Database.Contains(p.FirstName, filterValue)))
                .Select(p => new PhysicianSearchResult
                {
                    PhysicianID = p.Id,
                    FullName = p.LastName + ", " + p.FirstName,
                    PatientCount = Db.Patients.Count(r => r.SleepDoctorId == p.Id || r.PcpId == p.Id)
                }).ToList();
            pageCount = Database.PageCount(found.Count, resultsPerPage);
            Func<PhysicianSearchResult, object> key;
            if (String.Equals(orderBy, "PatientCount", StringComparison.OrdinalIgnoreCase)) key = p => p.PatientCount;
            else key = p => p.FullName.ToUpperInvariant();
            return Database.Page(Database.Descending(sortOrder) ? found.OrderByDescending(key) : found.OrderBy(key), page, resultsPerPage);
        }

        public IList<PatientGroup> GetPatientGroupSearchResults(int companyId, string filterValue, int page, int resultsPerPage,
            string orderBy, string sortOrder, out int pageCount)
        {
            List<PatientGroup> found = Db.PatientGroups
                .Where(g => g.CompanyId == companyId && Database.Contains(g.Name, filterValue))
                .Select(g => new PatientGroup { ID = g.Id, Name = g.Name, Description = g.Description })
                .ToList();
            pageCount = Database.PageCount(found.Count, resultsPerPage);
            Func<PatientGroup, string> key;
            if (String.Equals(orderBy, "Description", StringComparison.OrdinalIgnoreCase)) key = g => (g.Description ?? "").ToUpperInvariant();
            else key = g => (g.Name ?? "").ToUpperInvariant();
            return Database.Page(Database.Descending(sortOrder) ? found.OrderByDescending(key) : found.OrderBy(key), page, resultsPerPage);
        }

        /// <summary>The patients the user may see whose downloads or device prescriptions name the serial number.</summary>
        public bool GetPatientByDeviceSerialNumber(string deviceSerialNumber, string userName, out List<PatientInfo> patientInfo)
        {
            HashSet<int> ids = new HashSet<int>(Db.DeviceDownloads.Where(d => d.SerialNumber == deviceSerialNumber).Select(d => d.PatientId)
                .Concat(Db.DeviceRxs.Where(rx => rx.Equipment != null && rx.Equipment.SerialNumber == deviceSerialNumber).Select(rx => rx.PatientID)));
            patientInfo = Db.Patients.Where(r => ids.Contains(r.Id) && Access(userName, r) != AccessLevelTypes.None)
                .Select(r => new PatientInfo
                {
                    PatientID = r.Id, FirstName = r.Patient.AssociatedPerson.FirstName, LastName = r.Patient.AssociatedPerson.LastName,
                    DeviceSerialNumber = deviceSerialNumber
                }).ToList();
            return patientInfo.Count > 0;
        }

        #endregion

        #region Interactions, contacts, notes, questionnaires

        /// <summary>Stores a copy of the interaction; its new InteractionID (and GUID, date when unset) are set on it.</summary>
        public void AddInteraction(InteractionData interactionData)
        {
            interactionData.InteractionID = Db.NextIdentity("Interactions");
            if (interactionData.InteractionGUID == Guid.Empty)
            {
                interactionData.InteractionGUID = Guid.NewGuid();
            }
            if (interactionData.InteractionDate == default(DateTime))
            {
                interactionData.InteractionDate = DateTime.UtcNow;
            }
            Db.Interactions.Add(Database.Copy(interactionData));
        }

        /// <summary>Stores the interaction for the company, recorded by the user when no recorder is set.</summary>
        public void AddInteraction(InteractionData interactionData, string userName, int companyId)
        {
            interactionData.InteractionCompanyID = companyId;
            UserRow user = UserDataAccess.UserByName(userName);
            if (interactionData.CreatedByPersonID == 0 && user != null)
            {
                interactionData.CreatedByPersonID = user.Id;
            }
            AddInteraction(interactionData);
        }

        public int GetInteractionIdByGuid(Guid interactionGuid)
        {
            InteractionData row = Db.Interactions.FirstOrDefault(i => i.InteractionGUID == interactionGuid);
            return row == null ? 0 : row.InteractionID;
        }

        private static List<T> Interactions<T>(int patientId, int? interactionId) where T : InteractionData
        {
            return Db.Interactions.OfType<T>()
                .Where(i => i.PatientID == patientId && (interactionId == null || i.InteractionID == interactionId))
                .OrderByDescending(i => i.InteractionDate).ThenByDescending(i => i.InteractionID)
                .Select(Database.Copy)
                .ToList();
        }

        /// <summary>Every interaction of the patient, newest first.</summary>
        public IList<InteractionData> GetInteractionReportsByPatient(int patientID)
        {
            return Interactions<InteractionData>(patientID, null);
        }

        public PatientActiveData GetPatientActivationInteraction(int interactionID)
        {
            return Database.Copy(Db.Interactions.OfType<PatientActiveData>().FirstOrDefault(i => i.InteractionID == interactionID));
        }

        public PatientInactiveData GetPatientDeActivationInteraction(int interactionID)
        {
            return Database.Copy(Db.Interactions.OfType<PatientInactiveData>().FirstOrDefault(i => i.InteractionID == interactionID));
        }

        public bool AddContact(ContactData contact)
        {
            AddInteraction(contact);
            return true;
        }

        public void AddPatientContact(ContactData patientContact)
        {
            AddInteraction(patientContact);
        }

        public void AddPatientContact(ContactData patientContact, int companyId)
        {
            patientContact.InteractionCompanyID = companyId;
            AddInteraction(patientContact);
        }

        public void AddPatientContact(ContactData patientContact, string userName, int companyId)
        {
            AddInteraction(patientContact, userName, companyId);
        }

        public IList<ContactData> GetContactsByPatient(int patientId)
        {
            return Interactions<ContactData>(patientId, null);
        }

        public IList<ContactData> GetContactsByPatient(int patientId, int interactionId)
        {
            return Interactions<ContactData>(patientId, interactionId);
        }

        /// <summary>Stores a copy of the note with the author's (and a clinician note's recipient's) user id only.</summary>
        public void AddNote(Note note)
        {
            note.NoteID = Db.NextIdentity("Notes");
            if (note.NoteGUID == Guid.Empty)
            {
                note.NoteGUID = Guid.NewGuid();
            }
            if (note.CreatedDate == default(DateTime))
            {
                note.CreatedDate = DateTime.UtcNow;
            }
            Note row = Database.Copy(note);
            row.Author = note.Author == null ? null : new Person { Id = note.Author.Id };
            ClinicianNote clinicianNote = row as ClinicianNote;
            if (clinicianNote != null && clinicianNote.Recipient != null)
            {
                clinicianNote.Recipient = new ClinicalUser { AssociatedPerson = new Person { Id = PersonId(clinicianNote.Recipient) } };
            }
            Db.Notes.Add(row);
        }

        /// <summary>The patient's notes, newest first; Author (and Recipient's person) carry only the user id.</summary>
        public IList<Note> GetNotes(int patientId)
        {
            return Db.Notes.Where(n => n.PatientID == patientId)
                .OrderByDescending(n => n.CreatedDate).ThenByDescending(n => n.NoteID)
                .Select(n =>
                {
                    Note note = Database.Copy(n);
                    note.Author = n.Author == null ? null : new Person { Id = n.Author.Id };
                    ClinicianNote clinicianNote = note as ClinicianNote;
                    if (clinicianNote != null && clinicianNote.Recipient != null)
                    {
                        clinicianNote.Recipient = new ClinicalUser { AssociatedPerson = new Person { Id = PersonId(clinicianNote.Recipient) } };
                    }
                    return note;
                }).ToList();
        }

        public void AddFOSQ(FOSQData fosq)
        {
            AddInteraction(fosq);
        }

        public void AddShortFOSQ(ShortFOSQData shortfosq)
        {
            AddInteraction(shortfosq);
        }

        public void AddESS(ESSData essData)
        {
            AddInteraction(essData);
        }

        public void AddFollowUp(FollowUpFormData fufData)
        {
            AddInteraction(fufData);
        }

        public IList<FOSQData> GetFOSQuestionnaires(int patientID)
        {
            return Interactions<FOSQData>(patientID, null);
        }

        public IList<FOSQData> GetFOSQuestionnaires(int patientID, int interactionID)
        {
            return Interactions<FOSQData>(patientID, interactionID);
        }

        public IList<ShortFOSQData> GetShortFOSQuestionnaires(int patientID)
        {
            return Interactions<ShortFOSQData>(patientID, null);
        }

        public IList<ShortFOSQData> GetShortFOSQuestionnaires(int patientID, int interactionID)
        {
            return Interactions<ShortFOSQData>(patientID, interactionID);
        }

        public IList<ESSData> GetESSQuestionnaires(int patientID)
        {
            return Interactions<ESSData>(patientID, null);
        }

        public IList<ESSData> GetESSQuestionnaires(int patientID, int interactionID)
        {
            return Interactions<ESSData>(patientID, interactionID);
        }

        public IList<FollowUpFormData> GetFollowUpQuestionnaires(int patientID)
        {
            return Interactions<FollowUpFormData>(patientID, null);
        }

        public IList<FollowUpFormData> GetFollowUpQuestionnaires(int patientID, int interactionID)
        {
            return Interactions<FollowUpFormData>(patientID, interactionID);
        }

        public IList<CustomQuestionnaireInteractionData> GetCustomQuestionnaires(int patientID)
        {
            return Interactions<CustomQuestionnaireInteractionData>(patientID, null);
        }

        public IList<CustomQuestionnaireInteractionData> GetCustomQuestionnaires(int patientID, int interactionID)
        {
            return Interactions<CustomQuestionnaireInteractionData>(patientID, interactionID);
        }

        private static CustomQuestionnaire Template(int questionnaireTemplateID)
        {
            return Database.Copy(Db.QuestionnaireTemplates.FirstOrDefault(t => t.QuestionnaireTemplateID == questionnaireTemplateID));
        }

        /// <summary>The template's questions; its name and version (null and 0 for an unknown template).</summary>
        public List<CustomQuestion> GetQuestionnaireQuestionsAndTemplateInfo(int questionnaireTemplateID, out string templateName, out int templateVersion)
        {
            CustomQuestionnaire template = Template(questionnaireTemplateID);
            templateName = template == null ? null : template.Name;
            templateVersion = template == null ? 0 : template.Version;
            return template == null ? new List<CustomQuestion>()
                : new CustomQuestionnaireDataAccess().GetTemplateQuestions(questionnaireTemplateID).ToList();
        }

        /// <summary>Records a custom questionnaire interaction of the patient with the answers given.</summary>
        public CustomQuestionnaireSaveStatus SaveQuestionnaireResponses(int questionnaireTemplateID, int patientID, IList<CustomQuestion> questions, DateTime utcQuestionnaireStartDateTime)
        {
            CustomQuestionnaire template = Template(questionnaireTemplateID);
            if (template == null)
            {
                return CustomQuestionnaireSaveStatus.TemplateNotFound;
            }
            PatientRow row = Row(patientID);
            if (row == null)
            {
                return CustomQuestionnaireSaveStatus.PatientNotFound;
            }
            CustomQuestionnaireInteractionData interaction = new CustomQuestionnaireInteractionData
            {
                PatientID = patientID,
                QuestionnaireTemplateID = questionnaireTemplateID,
                TemplateName = template.Name,
                TemplateVersion = template.Version,
                InteractionDate = utcQuestionnaireStartDateTime,
                InteractionCompanyID = row.CompanyId,
                CreatedByPersonID = Database.CurrentIdentity == null ? 0 : Database.CurrentIdentity.UserId
            };
            AddInteraction(interaction);
            Db.QuestionnaireResponses.Add(new Database.QuestionnaireResponseRow
            {
                InteractionId = interaction.InteractionID,
                Questions = questions.Select(Database.Copy).ToList()
            });
            return CustomQuestionnaireSaveStatus.Success;
        }

        public void GetQuestionnaireResponsesByInteraction(int interactionID, out List<CustomQuestion> questions, out CustomQuestionnaireInteractionData questionnaireInteractionInfo)
        {
            questionnaireInteractionInfo = Database.Copy(Db.Interactions.OfType<CustomQuestionnaireInteractionData>().FirstOrDefault(i => i.InteractionID == interactionID));
            Database.QuestionnaireResponseRow row = Db.QuestionnaireResponses.FirstOrDefault(r => r.InteractionId == interactionID);
            questions = row == null ? new List<CustomQuestion>() : row.Questions.Select(Database.Copy).ToList();
        }

        #endregion

        #region Devices and trials

        /// <summary>The serial number of the patient's current device prescription's equipment, or null.</summary>
        public string GetLastDeviceSNByPatient(int patientID)
        {
            return Db.DeviceRxs.Where(rx => rx.PatientID == patientID && rx.Equipment != null)
                .OrderByDescending(rx => rx.ID).Select(rx => rx.Equipment.SerialNumber).FirstOrDefault();
        }

        /// <summary>The serial number of the device of the patient's latest therapy download, or null.</summary>
        public string GetLastTherapyDownloadDeviceSerialNumber(int patientID)
        {
            return Db.DeviceDownloads.Where(d => d.PatientId == patientID)
                .OrderByDescending(d => d.DownloadDate).Select(d => d.SerialNumber).FirstOrDefault();
        }

        public bool CandidateForBiLevelTrial(int patientID)
        {
            Database.BiLevelTrialRow trial = Db.BiLevelTrials.FirstOrDefault(t => t.PatientId == patientID);
            return trial != null && trial.Candidate;
        }

        public void GetPatientBiLevelTrialStatuses(int patientID, out bool candidate, out DateTime biLevelTrialEndDate, out bool? active)
        {
            Database.BiLevelTrialRow trial = Db.BiLevelTrials.FirstOrDefault(t => t.PatientId == patientID);
            candidate = trial != null && trial.Candidate;
            biLevelTrialEndDate = trial == null ? DateTime.MinValue : trial.EndDate;
            active = trial == null ? null : trial.Active;
        }

        /// <summary>Sets the trial's active flag of a patient of the company (adding the trial row when missing).</summary>
        public void SetPatientsBiLevelTrialActiveStatus(int patientID, bool active, int companyID)
        {
            PatientRow row = Row(patientID);
            if (row == null || row.CompanyId != companyID)
            {
                return;
            }
            Database.BiLevelTrialRow trial = Db.BiLevelTrials.FirstOrDefault(t => t.PatientId == patientID);
            if (trial == null)
            {
                trial = new Database.BiLevelTrialRow { PatientId = patientID };
                Db.BiLevelTrials.Add(trial);
            }
            trial.Active = active;
        }

        #endregion
    }
}
