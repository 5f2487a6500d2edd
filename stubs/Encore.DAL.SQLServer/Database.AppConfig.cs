// Stands in for the SQL Server data tier (Encore.DAL.SQLServer): the application-configuration
// tables of the in-memory database (company lists, physicians and clinicians, entity setting
// values, patient groups, backup settings, database version, user-defined field values).
using System;
using System.Collections.Generic;
using Encore.DataContainers;

namespace Encore.DAL.SQLServer
{
    public partial class Database
    {
        /// <summary>Contact types of the companies' lists.</summary>
        public List<ListItemRow> ContactTypes = new List<ListItemRow>();
        /// <summary>Contact reasons of the companies' lists.</summary>
        public List<ListItemRow> ContactReasons = new List<ListItemRow>();
        public List<InsuranceProviderRow> InsuranceProviders = new List<InsuranceProviderRow>();
        /// <summary>Physicians; Id is the physician's person id (identity "Persons").</summary>
        public List<PhysicianRow> Physicians = new List<PhysicianRow>();
        /// <summary>Clinicians kept on a company's list; Id is a person id (identity "Persons").</summary>
        public List<ClinicianRow> Clinicians = new List<ClinicianRow>();
        public List<SpecialtyRow> PhysicianSpecialties = Specialties("Sleep Medicine", "Pulmonology", "Neurology", "Otolaryngology", "Cardiology", "Internal Medicine", "Family Practice", "Other");
        /// <summary>The entity settings' own values; Application-level values are the definitions' defaults and are not stored.</summary>
        public List<EntitySettingRow> EntitySettingValues = new List<EntitySettingRow>();
        public List<PatientGroupRow> PatientGroups = new List<PatientGroupRow>();
        /// <summary>One row a company.</summary>
        public List<BackupSettingsData> BackupSettings = new List<BackupSettingsData>();
        /// <summary>The versions the database was brought to, the current one last.</summary>
        public List<DatabaseVersionRow> DatabaseVersions = new List<DatabaseVersionRow> { new DatabaseVersionRow { Version = "1.0.0.0", Applied = new DateTime(2010, 1, 1) } };
        public List<UserDefinedFieldValueRow> UserDefinedFieldValues = new List<UserDefinedFieldValueRow>();

        private static List<SpecialtyRow> Specialties(params string[] descriptions)
        {
            List<SpecialtyRow> rows = new List<SpecialtyRow>();
            for (int i = 0; i < descriptions.Length; i++)
            {
                rows.Add(new SpecialtyRow { Id = i + 1, Description = descriptions[i] });
            }
            return rows;
        }

        /// <summary>A contact type or reason.</summary>
        public class ListItemRow
        {
            public int Id;
            public Guid Guid;
            public int CompanyId;
            public string Description;
            public string ExternalId;
            public int SortOrder;
            public string CreatedBy;
        }

        public class InsuranceProviderRow
        {
            public int Id;
            public Guid Guid;
            public int CompanyId;
            public string Name;
            public string ExternalId;
        }

        public class PhysicianRow
        {
            public int Id;
            public Guid Guid;
            public int CompanyId;
            public string FirstName;
            public string LastName;
            public string ExternalId;
            /// <summary>The office of the physician's practice (0 for none).</summary>
            public int GroupPracticeId;
            public bool IsRegistered;
        }

        public class ClinicianRow
        {
            public int Id;
            public Guid Guid;
            public int CompanyId;
            public string FirstName;
            public string LastName;
            public string ExternalId;
        }

        public class SpecialtyRow
        {
            public int Id;
            public string Description;
        }

        /// <summary>The value of one setting (by definition name) for one entity of a level.</summary>
        public class EntitySettingRow
        {
            public Encore.DataContainers.Entity.EntityHierarchyLevel Level;
            public int EntityId;
            public string Name;
            public object Value;
        }

        public class PatientGroupRow
        {
            public int Id;
            public int CompanyId;
            public string Name;
            public string Description;
        }

        public class DatabaseVersionRow
        {
            public string Version;
            public DateTime Applied;
        }

        /// <summary>The value of one user-defined field (by the field's GUID) for one physician or sleep lab.</summary>
        public class UserDefinedFieldValueRow
        {
            public Encore.DataContainers.Entity.UserFieldDefinitionEntity Entity;
            public int RecordId;
            public string FieldGuid;
            public object Value;
            public string SetBy;
        }
    }
}
