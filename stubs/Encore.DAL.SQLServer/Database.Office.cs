// Stands in for the SQL Server data tier (Encore.DAL.SQLServer): the tables of companies, offices
// (sleep labs and unregistered offices too), logos, company features, grid settings and views,
// and the reference data the real database ships (time zones, genders, marital statuses, rule
// expressions, feature sets).
using System;
using System.Collections.Generic;
using Encore.DataContainers;
using Encore.DataContainers.BusinessUnits;
using Encore.DataContainers.People;
using Encore.DataContainers.Settings;

namespace Encore.DAL.SQLServer
{
    public partial class Database
    {
        /// <summary>Companies; Id from NextIdentity("Companies").</summary>
        public List<Company> Companies = new List<Company>();

        /// <summary>
        /// Every office of every company, sleep labs and unregistered offices included. A row's
        /// ParentCompany names its company by Id; reads fill it from Companies.
        /// </summary>
        public List<Office> Offices = new List<Office>();

        /// <summary>Office logos, office PCM logos and company PCM logos.</summary>
        public List<LogoRow> Logos = new List<LogoRow>();

        /// <summary>The people the account wizard entered as an office's contact.</summary>
        public List<OfficeContactRow> OfficeContacts = new List<OfficeContactRow>();

        /// <summary>Which features each company has on or off.</summary>
        public List<CompanyFeatureRow> CompanyFeatures = new List<CompanyFeatureRow>();

        /// <summary>The columns each grid offers.</summary>
        public List<GridSettings> GridSettings = new List<GridSettings>();

        /// <summary>Saved grid views; GridViewId from NextIdentity("GridViews").</summary>
        public List<GridView> GridViews = new List<GridView>();

        /// <summary>The labels companies gave their user-defined fields.</summary>
        public List<UserDefinedFieldRow> UserDefinedFields = new List<UserDefinedFieldRow>();

        /// <summary>Reference data: the time zone list.</summary>
        public List<EncoreTimeZone> TimeZones = new List<EncoreTimeZone>
        {
            new EncoreTimeZone { Id = 1, Name = "UTC", TimeZoneOffset = 0 },
            new EncoreTimeZone { Id = 2, Name = "Eastern Time (US & Canada)", TimeZoneOffset = -5 },
            new EncoreTimeZone { Id = 3, Name = "Central Time (US & Canada)", TimeZoneOffset = -6 },
            new EncoreTimeZone { Id = 4, Name = "Mountain Time (US & Canada)", TimeZoneOffset = -7 },
            new EncoreTimeZone { Id = 5, Name = "Pacific Time (US & Canada)", TimeZoneOffset = -8 },
            new EncoreTimeZone { Id = 6, Name = "Alaska", TimeZoneOffset = -9 },
            new EncoreTimeZone { Id = 7, Name = "Hawaii", TimeZoneOffset = -10 },
            new EncoreTimeZone { Id = 8, Name = "Atlantic Time (Canada)", TimeZoneOffset = -4 },
            new EncoreTimeZone { Id = 9, Name = "Newfoundland", TimeZoneOffset = -3.5 },
            new EncoreTimeZone { Id = 10, Name = "Central European Time", TimeZoneOffset = 1 }
        };

        /// <summary>Reference data: the gender list.</summary>
        public List<GenericListItem> Genders = new List<GenericListItem>
        {
            new GenericListItem(1, "Male"),
            new GenericListItem(2, "Female"),
            new GenericListItem(3, "Unknown")
        };

        /// <summary>Reference data: the marital status list.</summary>
        public List<GenericListItem> MaritalStatuses = new List<GenericListItem>
        {
            new GenericListItem(1, "Single"),
            new GenericListItem(2, "Married"),
            new GenericListItem(3, "Divorced"),
            new GenericListItem(4, "Widowed"),
            new GenericListItem(5, "Separated"),
            new GenericListItem(6, "Unknown")
        };

        /// <summary>
        /// Reference data: the security rules. An expression is the comma-separated list of the
        /// roles the rule admits; "InteractiveLogin" admits the roles that log in interactively.
        /// </summary>
        public List<RuleExpressionRow> RuleExpressions = new List<RuleExpressionRow>
        {
            new RuleExpressionRow
            {
                RuleName = "InteractiveLogin",
                Expression = "SYS_ADMIN,OFFICE_ADMIN,OFFICE_STAFF,OFFICE_REPORTS,PHYSICIAN,PULMONOLOGIST,TECH,"
                    + "CompanyAdmin,OfficeAdmin,ClinicAdmin,Clinician,DMEClinician,DMEUser,Clerical,Supervisor,Provider,Reporting"
            }
        };

        /// <summary>Reference data: the features each feature set turns on.</summary>
        public List<FeatureSetRow> FeatureSets = new List<FeatureSetRow>
        {
            new FeatureSetRow { FeatureSetId = 1, FeatureName = "CMSCompliance" },
            new FeatureSetRow { FeatureSetId = 1, FeatureName = "ModemConfiguration" },
            new FeatureSetRow { FeatureSetId = 1, FeatureName = "VIC90" },
            new FeatureSetRow { FeatureSetId = 2, FeatureName = "ModemConfiguration" }
        };

        /// <summary>A stored logo: Kind is "Office", "OfficePCM" or "CompanyPCM".</summary>
        public class LogoRow
        {
            public string Kind;
            public int OwnerId;
            public byte[] Image;
        }

        /// <summary>An office's contact person entered by the account wizard, with its locale.</summary>
        public class OfficeContactRow
        {
            public Person Person;
            public int OfficeId;
            public int LCID;
        }

        /// <summary>One feature of one company, on or off.</summary>
        public class CompanyFeatureRow
        {
            public int CompanyId;
            public string FeatureName;
            public bool Enabled;
        }

        /// <summary>A company's label for one user-defined field.</summary>
        public class UserDefinedFieldRow
        {
            public int CompanyId;
            public string Field;
            public string Label;
            public Guid UniqueID;
        }

        /// <summary>A named security rule and its expression.</summary>
        public class RuleExpressionRow
        {
            public string RuleName;
            public string Expression;
        }

        /// <summary>A feature that a feature set turns on.</summary>
        public class FeatureSetRow
        {
            public int FeatureSetId;
            public string FeatureName;
        }
    }
}
