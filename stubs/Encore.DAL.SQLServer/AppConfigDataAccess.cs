// Stands in for the SQL Server data tier (Encore.DAL.SQLServer): the application-configuration
// data access (company lists, physicians, clinicians, sleep labs, entity settings, patient groups,
// backup settings, import/export checks, database version), working on the in-memory database.
using System;
using System.Collections.Generic;
using System.Linq;
using Encore.DAL.Interface;
using Encore.DataContainers;
using Encore.DataContainers.BusinessUnits;
using Encore.DataContainers.Communications;
using Encore.DataContainers.Entity;
using Encore.DataContainers.Entity.EntitySettingDefinition;
using Encore.DataContainers.Insurance;
using Encore.DataContainers.People;
using Encore.DataContainers.Security;

namespace Encore.DAL.SQLServer
{
    /// <summary>
    /// The application-configuration data access. Where a method names no company, the company
    /// of the thread principal applies (0 without one).
    /// </summary>
    public class AppConfigDataAccess : IAppConfigDataAccess
    {
        private static Database Db
        {
            get { return Database.Current; }
        }

        private static string CurrentUserName
        {
            get { return Database.CurrentIdentity == null ? null : Database.CurrentIdentity.Name; }
        }

        private static bool Same(string a, string b)
        {
            return String.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        private static Guid NewGuid(Guid given)
        {
            return given == Guid.Empty ? Guid.NewGuid() : given;
        }

        /// <summary>Replaces a stored row by its changed copy, so a rollback can put the old one back.</summary>
        private static void Replace<T>(List<T> table, T row, T changed)
        {
            table[table.IndexOf(row)] = changed;
        }

        #region Contact types and reasons

        private static int ByDescription(List<Database.ListItemRow> table, string description, int companyId, out Guid guid)
        {
            Database.ListItemRow row = table.FirstOrDefault(r => r.CompanyId == companyId && Same(r.Description, description));
            guid = row == null ? Guid.Empty : row.Guid;
            return row == null ? 0 : row.Id;
        }

        private static int AddListItem(List<Database.ListItemRow> table, string tableName, string description, string externalId, int sortOrder, string userName, int companyId)
        {
            Database.ListItemRow row = new Database.ListItemRow
            {
                Id = Db.NextIdentity(tableName),
                Guid = Guid.NewGuid(),
                CompanyId = companyId,
                Description = description,
                ExternalId = externalId,
                SortOrder = sortOrder,
                CreatedBy = userName
            };
            table.Add(row);
            return row.Id;
        }

        private static Database.ListItemRow Item(List<Database.ListItemRow> table, int id, int? companyId)
        {
            return table.FirstOrDefault(r => r.Id == id && (companyId == null || r.CompanyId == companyId.Value));
        }

        private static void SetItem(List<Database.ListItemRow> table, int id, string description, string externalId, int sortOrder)
        {
            Database.ListItemRow row = Item(table, id, null);
            if (row != null)
            {
                Database.ListItemRow changed = Database.Copy(row);
                changed.Description = description;
                changed.ExternalId = externalId;
                changed.SortOrder = sortOrder;
                Replace(table, row, changed);
            }
        }

        private static ContactTypeData ToContactType(Database.ListItemRow row)
        {
            return row == null ? null : new ContactTypeData { ID = row.Id, Description = row.Description, ExternalId = row.ExternalId, SortOrder = row.SortOrder };
        }

        private static ContactReasonData ToContactReason(Database.ListItemRow row)
        {
            return row == null ? null : new ContactReasonData { ID = row.Id, Description = row.Description, ExternalId = row.ExternalId, SortOrder = row.SortOrder };
        }

        public int GetContactTypeByDescription(string contactTypeDescription)
        {
            Guid guid;
            return ByDescription(Db.ContactTypes, contactTypeDescription, Database.CurrentCompanyId, out guid);
        }

        public int GetContactTypeByDescription(string contactTypeDescription, string userName, int companyId, out Guid contactTypeGUID)
        {
            return ByDescription(Db.ContactTypes, contactTypeDescription, companyId, out contactTypeGUID);
        }

        public int AddContactType(string contactTypeDescription)
        {
            return AddListItem(Db.ContactTypes, "ContactTypes", contactTypeDescription, null, 0, CurrentUserName, Database.CurrentCompanyId);
        }

        public int AddContactType(string contactTypeDescription, string userName, int companyId)
        {
            return AddListItem(Db.ContactTypes, "ContactTypes", contactTypeDescription, null, 0, userName, companyId);
        }

        public int AddContactType(ContactTypeData ct)
        {
            return AddListItem(Db.ContactTypes, "ContactTypes", ct.Description, ct.ExternalId, ct.SortOrder, CurrentUserName, Database.CurrentCompanyId);
        }

        public int AddContactType(ContactTypeData ct, string userName, int companyId)
        {
            return AddListItem(Db.ContactTypes, "ContactTypes", ct.Description, ct.ExternalId, ct.SortOrder, userName, companyId);
        }

        public ContactTypeData GetContactType(int contactId)
        {
            return ToContactType(Item(Db.ContactTypes, contactId, null));
        }

        public ContactTypeData GetContactType(int contactId, string userName, int companyId)
        {
            return ToContactType(Item(Db.ContactTypes, contactId, companyId));
        }

        public void SetContactType(ContactTypeData ct)
        {
            SetItem(Db.ContactTypes, ct.ID, ct.Description, ct.ExternalId, ct.SortOrder);
        }

        public void RemoveContactType(int contactId)
        {
            Db.ContactTypes.RemoveAll(r => r.Id == contactId);
        }

        public int GetContactReasonByDescription(string contactReasonDescription)
        {
            Guid guid;
            return ByDescription(Db.ContactReasons, contactReasonDescription, Database.CurrentCompanyId, out guid);
        }

        public int GetContactReasonByDescription(string contactReasonDescription, string userName, int companyId, out Guid contactReasonGUID)
        {
            return ByDescription(Db.ContactReasons, contactReasonDescription, companyId, out contactReasonGUID);
        }

        public int AddContactReason(string contactReasonDescription)
        {
            return AddListItem(Db.ContactReasons, "ContactReasons", contactReasonDescription, null, 0, CurrentUserName, Database.CurrentCompanyId);
        }

        public int AddContactReason(string contactReasonDescription, string userName, int companyId)
        {
            return AddListItem(Db.ContactReasons, "ContactReasons", contactReasonDescription, null, 0, userName, companyId);
        }

        public int AddContactReason(ContactReasonData cr)
        {
            return AddListItem(Db.ContactReasons, "ContactReasons", cr.Description, cr.ExternalId, cr.SortOrder, CurrentUserName, Database.CurrentCompanyId);
        }

        public int AddContactReason(ContactReasonData cr, string userName, int companyId)
        {
            return AddListItem(Db.ContactReasons, "ContactReasons", cr.Description, cr.ExternalId, cr.SortOrder, userName, companyId);
        }

        public ContactReasonData GetContactReason(int reasonId)
        {
            return ToContactReason(Item(Db.ContactReasons, reasonId, null));
        }

        public ContactReasonData GetContactReason(int reasonId, string userName, int companyId)
        {
            return ToContactReason(Item(Db.ContactReasons, reasonId, companyId));
        }

        public void SetContactReason(ContactReasonData cr)
        {
            SetItem(Db.ContactReasons, cr.ID, cr.Description, cr.ExternalId, cr.SortOrder);
        }

        public void RemoveContactReason(int reasonId)
        {
            Db.ContactReasons.RemoveAll(r => r.Id == reasonId);
        }

        #endregion

        #region Insurance providers

        private static InsurancePlan ToInsurancePlan(Database.InsuranceProviderRow row, InsurancePlan plan)
        {
            plan.Id = row.Id;
            plan.Guid = row.Guid;
            plan.Name = row.Name;
            plan.ExternalId = row.ExternalId;
            return plan;
        }

        public InsurancePlan GetInsuranceProvider(int providerId)
        {
            Database.InsuranceProviderRow row = Db.InsuranceProviders.FirstOrDefault(r => r.Id == providerId);
            return row == null ? null : ToInsurancePlan(row, new InsurancePlan());
        }

        /// <summary>Stores the provider for the principal's company; its id and GUID are set on the plan.</summary>
        public int AddInsuranceProvider(InsurancePlan ip)
        {
            Database.InsuranceProviderRow row = new Database.InsuranceProviderRow
            {
                Id = Db.NextIdentity("InsuranceProviders"),
                Guid = NewGuid(ip.Guid),
                CompanyId = Database.CurrentCompanyId,
                Name = ip.Name,
                ExternalId = ip.ExternalId
            };
            Db.InsuranceProviders.Add(row);
            ip.Id = row.Id;
            ip.Guid = row.Guid;
            return row.Id;
        }

        public void SetInsuranceProvider(InsurancePlan ip)
        {
            Database.InsuranceProviderRow row = Db.InsuranceProviders.FirstOrDefault(r => r.Id == ip.Id);
            if (row != null)
            {
                Database.InsuranceProviderRow changed = Database.Copy(row);
                changed.Name = ip.Name;
                changed.ExternalId = ip.ExternalId;
                Replace(Db.InsuranceProviders, row, changed);
            }
        }

        public void RemoveInsuranceProvider(int providerId)
        {
            Db.InsuranceProviders.RemoveAll(r => r.Id == providerId);
        }

        public void GetInsuranceProviderByGuid(int companyId, InsurancePlan insurancePlan)
        {
            Database.InsuranceProviderRow row = Db.InsuranceProviders.FirstOrDefault(r => r.CompanyId == companyId && r.Guid == insurancePlan.Guid);
            if (row != null)
            {
                ToInsurancePlan(row, insurancePlan);
            }
        }

        public bool InsuranceProviderExists(Guid insuranceProviderGuid)
        {
            return Db.InsuranceProviders.Any(r => r.Guid == insuranceProviderGuid);
        }

        public bool CompanyInsuranceProviderExists(int companyId, Guid insuranceProviderGuid)
        {
            return Db.InsuranceProviders.Any(r => r.CompanyId == companyId && r.Guid == insuranceProviderGuid);
        }

        #endregion

        #region Physicians and clinicians

        public Physician GetPhysician(int physicianId)
        {
            return ToPhysician(Db.Physicians.FirstOrDefault(r => r.Id == physicianId));
        }

        /// <summary>Stores an unregistered physician for the principal's company; the person's id and GUID are set on it.</summary>
        public int AddUnregisteredPhysician(Physician physician)
        {
            Database.PhysicianRow row = new Database.PhysicianRow
            {
                Id = Db.NextIdentity("Persons"),
                Guid = NewGuid(physician.AssociatedPerson.GUID),
                CompanyId = Database.CurrentCompanyId
            };
            SetPhysicianFields(row, physician);
            Db.Physicians.Add(row);
            physician.AssociatedPerson.Id = row.Id;
            physician.AssociatedPerson.GUID = row.Guid;
            return row.Id;
        }

        private static void SetPhysicianFields(Database.PhysicianRow row, Physician physician)
        {
            row.FirstName = physician.AssociatedPerson.FirstName;
            row.LastName = physician.AssociatedPerson.LastName;
            row.ExternalId = physician.ExternalId;
            row.GroupPracticeId = physician.GroupPractice == null ? 0 : physician.GroupPractice.Id;
        }

        public void UpdateUnregisteredPhysician(Physician physician)
        {
            Database.PhysicianRow row = Db.Physicians.FirstOrDefault(r => r.Id == physician.AssociatedPerson.Id && !r.IsRegistered);
            if (row != null)
            {
                Database.PhysicianRow changed = Database.Copy(row);
                SetPhysicianFields(changed, physician);
                Replace(Db.Physicians, row, changed);
            }
        }

        public bool UpdateRegisteredPhysicianListInformation(Physician profile)
        {
            Database.PhysicianRow row = Db.Physicians.FirstOrDefault(r => r.Id == profile.AssociatedPerson.Id && r.IsRegistered);
            if (row == null)
            {
                return false;
            }
            Database.PhysicianRow changed = Database.Copy(row);
            changed.ExternalId = profile.ExternalId;
            changed.GroupPracticeId = profile.GroupPractice == null ? 0 : profile.GroupPractice.Id;
            Replace(Db.Physicians, row, changed);
            return true;
        }

        public void RemovePhysician(int physicianId)
        {
            Db.Physicians.RemoveAll(r => r.Id == physicianId);
        }

        public int GetPhysicianSpecialtyIdByDesc(string description)
        {
            Database.SpecialtyRow row = Db.PhysicianSpecialties.FirstOrDefault(r => Same(r.Description, description));
            return row == null ? 0 : row.Id;
        }

        public void GetPhysicianByGuid(int companyId, Physician physician)
        {
            Database.PhysicianRow row = Db.Physicians.FirstOrDefault(r => r.CompanyId == companyId && r.Guid == physician.AssociatedPerson.GUID);
            if (row != null)
            {
                FillPhysician(row, physician);
            }
        }

        /// <summary>A physician built from its row (null for none), with its practice and the person's office.</summary>
        internal static Physician ToPhysician(Database.PhysicianRow row)
        {
            return row == null ? null : FillPhysician(row, new Physician());
        }

        private static Physician FillPhysician(Database.PhysicianRow row, Physician physician)
        {
            if (physician.AssociatedPerson == null)
            {
                physician.AssociatedPerson = new Person();
            }
            physician.AssociatedPerson.Id = row.Id;
            physician.AssociatedPerson.GUID = row.Guid;
            physician.AssociatedPerson.FirstName = row.FirstName;
            physician.AssociatedPerson.LastName = row.LastName;
            physician.ExternalId = row.ExternalId;
            physician.IsRegistered = row.IsRegistered;
            physician.GroupPractice = PracticeOf(row);
            physician.AssociatedPerson.PersonsOffice = physician.GroupPractice;
            return physician;
        }

        /// <summary>Stores an unregistered clinician for the principal's company; the person's id and GUID are set on it.</summary>
        public int AddUnregisteredClinician(ClinicalUser clinician)
        {
            Database.ClinicianRow row = new Database.ClinicianRow
            {
                Id = Db.NextIdentity("Persons"),
                Guid = NewGuid(clinician.AssociatedPerson.GUID),
                CompanyId = Database.CurrentCompanyId,
                FirstName = clinician.AssociatedPerson.FirstName,
                LastName = clinician.AssociatedPerson.LastName,
                ExternalId = clinician.ExternalId
            };
            Db.Clinicians.Add(row);
            clinician.AssociatedPerson.Id = row.Id;
            clinician.AssociatedPerson.GUID = row.Guid;
            return row.Id;
        }

        public void UpdateUnregisteredClinician(ClinicalUser clinician)
        {
            Database.ClinicianRow row = Db.Clinicians.FirstOrDefault(r => r.Id == clinician.AssociatedPerson.Id);
            if (row != null)
            {
                Database.ClinicianRow changed = Database.Copy(row);
                changed.FirstName = clinician.AssociatedPerson.FirstName;
                changed.LastName = clinician.AssociatedPerson.LastName;
                changed.ExternalId = clinician.ExternalId;
                Replace(Db.Clinicians, row, changed);
            }
        }

        public void GetClinicianByGuid(int companyId, ClinicalUser clinician)
        {
            Database.ClinicianRow row = Db.Clinicians.FirstOrDefault(r => r.CompanyId == companyId && r.Guid == clinician.AssociatedPerson.GUID);
            if (row != null)
            {
                clinician.AssociatedPerson.Id = row.Id;
                clinician.AssociatedPerson.FirstName = row.FirstName;
                clinician.AssociatedPerson.LastName = row.LastName;
                clinician.ExternalId = row.ExternalId;
            }
        }

        #endregion

        #region Backup, database version, user-defined fields

        public void SetCompanyBackupSettings(BackupSettingsData backupSettings)
        {
            Db.BackupSettings.RemoveAll(r => r.CompanyId == backupSettings.CompanyId);
            Db.BackupSettings.Add(Database.Copy(backupSettings));
        }

        public string GetCurrentDatabaseVersion()
        {
            Database.DatabaseVersionRow row = Db.DatabaseVersions.OrderBy(r => r.Applied).LastOrDefault();
            return row == null ? null : row.Version;
        }

        public bool GetDatabaseVersion(string version)
        {
            return version != null && version == GetCurrentDatabaseVersion();
        }

        public void SetUserDefinedFieldValues(string userName, UserFieldDefinitionEntity entity, int recordID, IDictionary<string, object> keyguidValuePairs)
        {
            foreach (KeyValuePair<string, object> pair in keyguidValuePairs)
            {
                Db.UserDefinedFieldValues.RemoveAll(r => r.Entity == entity && r.RecordId == recordID && Same(r.FieldGuid, pair.Key));
                Db.UserDefinedFieldValues.Add(new Database.UserDefinedFieldValueRow { Entity = entity, RecordId = recordID, FieldGuid = pair.Key, Value = pair.Value, SetBy = userName });
            }
        }

        #endregion

        #region Entity settings

        /// <summary>
        /// The entity and its ancestors, nearest first: patient, its (DME) office, that office's
        /// company (the patient's own company when it has no office); Application (entity 0) last.
        /// </summary>
        private static List<KeyValuePair<EntityHierarchyLevel, int>> Lineage(EntityHierarchyLevel level, int entityId)
        {
            List<KeyValuePair<EntityHierarchyLevel, int>> lineage = new List<KeyValuePair<EntityHierarchyLevel, int>>();
            int companyId = 0;
            if (level == EntityHierarchyLevel.Patient)
            {
                lineage.Add(new KeyValuePair<EntityHierarchyLevel, int>(level, entityId));
                PatientRow patient = PatientDataAccess.Row(entityId);
                companyId = patient == null ? 0 : patient.CompanyId;
                entityId = patient == null || patient.Patient.DmeOffice == null ? 0 : patient.Patient.DmeOffice.Id;
                level = EntityHierarchyLevel.Office;
            }
            if (level == EntityHierarchyLevel.Office)
            {
                if (entityId != 0)
                {
                    lineage.Add(new KeyValuePair<EntityHierarchyLevel, int>(level, entityId));
                    int officeCompanyId = CompanyOfOffice(entityId);
                    companyId = officeCompanyId != 0 ? officeCompanyId : companyId;
                }
                entityId = companyId;
                level = EntityHierarchyLevel.Company;
            }
            if (level == EntityHierarchyLevel.Company)
            {
                lineage.Add(new KeyValuePair<EntityHierarchyLevel, int>(level, entityId));
            }
            lineage.Add(new KeyValuePair<EntityHierarchyLevel, int>(EntityHierarchyLevel.Application, 0));
            return lineage;
        }

        public EntitySettings GetEntitySettings(IEnumerable<SettingDefinition> settingDefinitionsToGet, EntityHierarchyLevel levelToGetSettingsUpTo, int entityIDToGetSettingsFor, bool getAntecedentValues)
        {
            EntitySettings settings = new EntitySettings();
            List<KeyValuePair<EntityHierarchyLevel, int>> lineage = Lineage(levelToGetSettingsUpTo, entityIDToGetSettingsFor);
            foreach (SettingDefinition definition in settingDefinitionsToGet)
            {
                foreach (KeyValuePair<EntityHierarchyLevel, int> entity in lineage)
                {
                    object value;
                    if (entity.Key == EntityHierarchyLevel.Application)
                    {
                        value = definition.DefaultValue;
                    }
                    else
                    {
                        Database.EntitySettingRow row = Db.EntitySettingValues.FirstOrDefault(r => r.Level == entity.Key && r.EntityId == entity.Value && r.Name == definition.Name);
                        if (row == null)
                        {
                            continue;
                        }
                        value = row.Value;
                    }
                    settings.Add(EntitySetting.Stored(definition, entity.Key, entity.Value, value));
                    if (!getAntecedentValues)
                    {
                        break;
                    }
                }
            }
            return settings;
        }

        public void ResetEntitySettings(IEnumerable<SettingDefinition> definitionsOfSettingsToReset, EntityHierarchyLevel levelOfEntityToResetSettingsFor, int entityIdToResetSettingsFor)
        {
            HashSet<string> names = new HashSet<string>(definitionsOfSettingsToReset.Select(d => d.Name));
            Db.EntitySettingValues.RemoveAll(r => r.Level == levelOfEntityToResetSettingsFor && r.EntityId == entityIdToResetSettingsFor && names.Contains(r.Name));
        }

        /// <summary>Stores the value of every setting below Application level for its entity.</summary>
        public void SaveEntitySettings(EntitySettings entitySettingsToSave)
        {
            foreach (EntitySetting setting in entitySettingsToSave)
            {
                if (setting.Level == EntityHierarchyLevel.Application)
                {
                    continue;
                }
                Db.EntitySettingValues.RemoveAll(r => r.Level == setting.Level && r.EntityId == setting.EntityId && r.Name == setting.Definition.Name);
                Db.EntitySettingValues.Add(new Database.EntitySettingRow { Level = setting.Level, EntityId = setting.EntityId, Name = setting.Definition.Name, Value = setting.Value });
            }
        }

        #endregion

        #region Patient groups

        public DBOperationStatus AddPatientGroup(int companyId, PatientGroup groupInfo)
        {
            if (Db.PatientGroups.Any(r => r.CompanyId == companyId && Same(r.Name, groupInfo.Name)))
            {
                return DBOperationStatus.DuplicateName;
            }
            Database.PatientGroupRow row = new Database.PatientGroupRow { Id = Db.NextIdentity("PatientGroups"), CompanyId = companyId, Name = groupInfo.Name, Description = groupInfo.Description };
            Db.PatientGroups.Add(row);
            groupInfo.ID = row.Id;
            return DBOperationStatus.Success;
        }

        public DBOperationStatus UpdatePatientGroup(PatientGroup groupInfo)
        {
            Database.PatientGroupRow row = Db.PatientGroups.FirstOrDefault(r => r.Id == groupInfo.ID);
            if (row == null)
            {
                return DBOperationStatus.NotFound;
            }
            if (Db.PatientGroups.Any(r => r.CompanyId == row.CompanyId && r.Id != row.Id && Same(r.Name, groupInfo.Name)))
            {
                return DBOperationStatus.DuplicateName;
            }
            Database.PatientGroupRow changed = Database.Copy(row);
            changed.Name = groupInfo.Name;
            changed.Description = groupInfo.Description;
            Replace(Db.PatientGroups, row, changed);
            return DBOperationStatus.Success;
        }

        public void DeletePatientGroup(int companyId, int groupId)
        {
            Db.PatientGroups.RemoveAll(r => r.CompanyId == companyId && r.Id == groupId);
        }

        public PatientGroup GetPatientGroup(int groupId)
        {
            Database.PatientGroupRow row = Db.PatientGroups.FirstOrDefault(r => r.Id == groupId);
            return row == null ? null : new PatientGroup { ID = row.Id, Name = row.Name, Description = row.Description };
        }

        #endregion

        #region Sleep labs and offices

        internal static bool IsSleepLab(Office office)
        {
            return office.Type == OfficeTypes.SleepLab || office.Type == OfficeTypes.FullServiceSleepLab;
        }

        private static Office SleepLabRow(int sleepLabId)
        {
            return Db.Offices.FirstOrDefault(o => o.Id == sleepLabId && IsSleepLab(o));
        }

        /// <summary>The office of a physician's practice (an empty office for none).</summary>
        private static Office PracticeOf(Database.PhysicianRow row)
        {
            Office office = OfficeDataAccess.OfficeRow(row.GroupPracticeId);
            if (office != null)
            {
                return OfficeDataAccess.ReadOffice(office);
            }
            return new Office { ParentCompany = OfficeDataAccess.ReadCompany(row.CompanyId) };
        }

        private static int CompanyOfOffice(int officeId)
        {
            Office office = OfficeDataAccess.OfficeRow(officeId);
            return office == null ? 0 : OfficeDataAccess.CompanyIdOf(office);
        }

        /// <summary>Copies an office's stored fields into the object the caller passed.</summary>
        private static void FillOffice(Office row, Office office)
        {
            Office read = OfficeDataAccess.ReadOffice(row);
            office.Id = read.Id;
            office.OfficeGuid = read.OfficeGuid;
            office.Name = read.Name;
            office.ExternalId = read.ExternalId;
            office.Type = read.Type;
            office.IsRegistered = read.IsRegistered;
            office.ToBeRegistered = read.ToBeRegistered;
            office.ParentCompany = read.ParentCompany;
            office.Address = read.Address;
            office.TimeZoneId = read.TimeZoneId;
        }

        public Office GetSleepLab(int sleepLabId)
        {
            Office row = SleepLabRow(sleepLabId);
            return row == null ? null : OfficeDataAccess.ReadOffice(row);
        }

        /// <summary>
        /// Stores the sleep lab as an office of its company (the principal's when it names none),
        /// registered only when ToBeRegistered is set; its id and GUID are set on it.
        /// </summary>
        public int AddSleepLab(Office sleepLab)
        {
            Office row = OfficeDataAccess.ReadOffice(sleepLab);
            int companyId = OfficeDataAccess.CompanyIdOf(sleepLab);
            row.ParentCompany = new Company { Id = companyId != 0 ? companyId : Database.CurrentCompanyId };
            row.Id = Db.NextIdentity("Offices");
            row.OfficeGuid = NewGuid(sleepLab.OfficeGuid);
            row.Type = IsSleepLab(sleepLab) ? sleepLab.Type : OfficeTypes.SleepLab;
            row.IsRegistered = sleepLab.ToBeRegistered;
            Db.Offices.Add(row);
            sleepLab.Id = row.Id;
            sleepLab.OfficeGuid = row.OfficeGuid;
            return row.Id;
        }

        /// <summary>Replaces the lab's row, keeping its id, GUID and company; registered only when ToBeRegistered is set.</summary>
        public void SetSleepLab(Office sleepLab)
        {
            Office old = SleepLabRow(sleepLab.Id);
            if (old != null)
            {
                Office row = OfficeDataAccess.ReadOffice(sleepLab);
                row.OfficeGuid = old.OfficeGuid;
                row.ParentCompany = old.ParentCompany;
                row.Type = IsSleepLab(sleepLab) ? sleepLab.Type : old.Type;
                row.IsRegistered = sleepLab.ToBeRegistered;
                Replace(Db.Offices, old, row);
            }
        }

        public void RemoveSleepLab(int sleepLabId)
        {
            Db.Offices.RemoveAll(o => o.Id == sleepLabId && IsSleepLab(o));
        }

        public void GetSleepLabByGuid(int companyId, Office sleepLab)
        {
            Office row = Db.Offices.FirstOrDefault(o => o.OfficeGuid == sleepLab.OfficeGuid && OfficeDataAccess.CompanyIdOf(o) == companyId && IsSleepLab(o));
            if (row != null)
            {
                FillOffice(row, sleepLab);
            }
        }

        public void GetOfficeByGuid(int companyId, Office office)
        {
            Office row = Db.Offices.FirstOrDefault(o => o.OfficeGuid == office.OfficeGuid && OfficeDataAccess.CompanyIdOf(o) == companyId);
            if (row != null)
            {
                FillOffice(row, office);
            }
        }

        public bool OfficeExists(Guid officeGuid)
        {
            return Db.Offices.Any(o => o.OfficeGuid == officeGuid);
        }

        public bool CompanyOfficeExists(int companyId, Guid officeGuid)
        {
            return Db.Offices.Any(o => o.OfficeGuid == officeGuid && OfficeDataAccess.CompanyIdOf(o) == companyId);
        }

        #endregion

        #region External IDs

        /// <summary>The id and GUID of the company's record of the list type with the External ID, if any.</summary>
        private static bool FindByExternalId(string externalID, int listTypeID, int companyID, out int recordID, out Guid guid)
        {
            recordID = 0;
            guid = Guid.Empty;
            if (String.IsNullOrEmpty(externalID))
            {
                return false;
            }
            switch ((ListTypes)listTypeID)
            {
                case ListTypes.ContactType:
                case ListTypes.ContactReason:
                    Database.ListItemRow item = ((ListTypes)listTypeID == ListTypes.ContactType ? Db.ContactTypes : Db.ContactReasons)
                        .FirstOrDefault(r => r.CompanyId == companyID && Same(r.ExternalId, externalID));
                    if (item != null) { recordID = item.Id; guid = item.Guid; }
                    break;
                case ListTypes.InsuranceProvider:
                    Database.InsuranceProviderRow provider = Db.InsuranceProviders.FirstOrDefault(r => r.CompanyId == companyID && Same(r.ExternalId, externalID));
                    if (provider != null) { recordID = provider.Id; guid = provider.Guid; }
                    break;
                case ListTypes.Physician:
                    Database.PhysicianRow physician = Db.Physicians.FirstOrDefault(r => r.CompanyId == companyID && Same(r.ExternalId, externalID));
                    if (physician != null) { recordID = physician.Id; guid = physician.Guid; }
                    break;
                case ListTypes.Center:
                    Office lab = Db.Offices.FirstOrDefault(o => OfficeDataAccess.CompanyIdOf(o) == companyID && IsSleepLab(o) && Same(o.ExternalId, externalID));
                    if (lab != null) { recordID = lab.Id; guid = lab.OfficeGuid; }
                    break;
                case ListTypes.Masks:
                case ListTypes.Humidifier:
                case ListTypes.Accessories:
                    EquipmentType type = (ListTypes)listTypeID == ListTypes.Masks ? EquipmentType.Mask
                        : (ListTypes)listTypeID == ListTypes.Humidifier ? EquipmentType.Humidifier : EquipmentType.Accessory;
                    EquipmentData equipment = Db.Equipment.FirstOrDefault(e => e.CompanyID == companyID && e.EquipmentType == type && !e.Deleted && Same(e.ExternalId, externalID));
                    if (equipment != null) { recordID = equipment.ID; }
                    break;
            }
            return recordID != 0;
        }

        public bool ExternalIDExists(string externalID, int listTypeID, string userName)
        {
            return ExternalIDExists(externalID, listTypeID, CompanyOfUser(userName));
        }

        public bool ExternalIDExists(string externalID, int listTypeID, int companyID)
        {
            int recordID;
            Guid guid;
            return FindByExternalId(externalID, listTypeID, companyID, out recordID, out guid);
        }

        public Guid GetListTypeGUIDByExternalID(int companyID, int listTypeID, string externalID, out int recordID)
        {
            Guid guid;
            FindByExternalId(externalID, listTypeID, companyID, out recordID, out guid);
            return guid;
        }

        #endregion

        #region Users

        /// <summary>The company of the named login; for the principal's own name without a login row, the principal's company.</summary>
        private static int CompanyOfUser(string userName)
        {
            if (UserDataAccess.UserByName(userName) != null)
            {
                return UserDataAccess.CompanyIdOfUser(userName);
            }
            return Database.CurrentIdentity != null && Same(Database.CurrentIdentity.Name, userName) ? Database.CurrentIdentity.CompanyId : 0;
        }

        /// <summary>Every login of the company must change its password at the next login.</summary>
        public void ExpireAllUserPasswordsByCompany(int companyId)
        {
            foreach (UserRow user in Db.Users.Where(u => u.CompanyId == companyId && !u.PasswordExpired).ToList())
            {
                UserRow changed = Database.Copy(user);
                changed.PasswordExpired = true;
                Replace(Db.Users, user, changed);
            }
        }

        #endregion

        #region Assignments and existence checks

        /// <summary>
        /// Every patient the physician is assigned to (as sleep doctor, primary care physician or
        /// assigned user) gets the other physician in the same place.
        /// </summary>
        public void TransferPhysicianAssignments(int fromPhysicianId, int toPhysicianId)
        {
            PatientDataAccess patients = new PatientDataAccess();
            List<int> patientIds = Db.Patients.Where(r => r.SleepDoctorId == fromPhysicianId || r.PcpId == fromPhysicianId).Select(r => r.Id)
                .Union(Db.UserPatients.Where(a => a.UserId == fromPhysicianId).Select(a => a.PatientId)).ToList();
            foreach (int patientId in patientIds)
            {
                patients.TransferPatient(patientId, fromPhysicianId, toPhysicianId);
            }
        }

        /// <summary>Moves the lab's patients, and the physicians whose practice the lab is, to the other lab.</summary>
        public void TransferSleepLabAssignments(int fromSleepLabId, int toSleepLabId)
        {
            foreach (PatientRow row in Db.Patients.Where(r => r.Patient.SleepLab != null && r.Patient.SleepLab.Id == fromSleepLabId).ToList())
            {
                PatientRow changed = Database.Copy(row);
                changed.Patient = Database.Copy(row.Patient);
                changed.Patient.SleepLab = new Office { Id = toSleepLabId };
                Replace(Db.Patients, row, changed);
            }
            foreach (Database.PhysicianRow row in Db.Physicians.Where(r => r.GroupPracticeId == fromSleepLabId).ToList())
            {
                Database.PhysicianRow changed = Database.Copy(row);
                changed.GroupPracticeId = toSleepLabId;
                Replace(Db.Physicians, row, changed);
            }
        }

        public SleepLabDependancies GetSleepLabDependencyCounts(SleepLabDependancies sleepLab)
        {
            return new SleepLabDependancies
            {
                SleepLabId = sleepLab.SleepLabId,
                PatientCount = Db.Patients.Count(r => r.Patient.SleepLab != null && r.Patient.SleepLab.Id == sleepLab.SleepLabId),
                PhysicianCount = Db.Physicians.Count(r => r.GroupPracticeId == sleepLab.SleepLabId)
            };
        }

        /// <summary>The GUIDs of the people of a company (all companies for null): patients, physicians, clinicians, logins.</summary>
        private static IEnumerable<Guid> PersonGuids(int? companyId)
        {
            IEnumerable<Guid> patients = companyId == null
                ? Db.Persons.Select(p => p.GUID)
                : Db.Patients.Where(r => r.CompanyId == companyId.Value).Select(r => r.Patient.AssociatedPerson.GUID);
            return patients.Concat(Db.Physicians.Where(r => companyId == null || r.CompanyId == companyId.Value).Select(r => r.Guid)
                .Concat(Db.Clinicians.Where(r => companyId == null || r.CompanyId == companyId.Value).Select(r => r.Guid))
                .Concat(Db.Users.Where(u => companyId == null || u.CompanyId == companyId.Value).Select(u => u.Guid)));
        }

        public bool PersonExists(Guid personGuid)
        {
            return PersonGuids(null).Contains(personGuid);
        }

        public bool CompanyPersonExists(int companyId, Guid personGuid)
        {
            return PersonGuids(companyId).Contains(personGuid);
        }

        public bool CompanyReminderExists(int companyId, Guid reminderGuid)
        {
            return Db.Reminders.Any(r => r.CompanyId == companyId && r.ReminderGuid == reminderGuid);
        }

        /// <summary>Whether a patient of the company has a note with the GUID.</summary>
        public bool CompanyNoteExists(int companyId, Guid noteGuid)
        {
            return Db.Notes.Any(n => n.NoteGUID == noteGuid && PatientDataAccess.Row(n.PatientID)?.CompanyId == companyId);
        }

        public bool CompanyInteractionExists(int companyId, Guid interactionGuid)
        {
            return Db.Interactions.Any(i => i.InteractionCompanyID == companyId && i.InteractionGUID == interactionGuid);
        }

        #endregion
    }
}
