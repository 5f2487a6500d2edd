// Stands in for the SQL Server data tier (Encore.DAL.SQLServer): companies and their features,
// on the Companies, CompanyFeatures and FeatureSets tables of the in-memory database.
using System;
using System.Linq;
using Encore.DAL.Interface.ProductSupport;
using Encore.DataContainers.BusinessUnits;

namespace Encore.DAL.SQLServer
{
    /// <summary>
    /// Companies and the features each has on or off.
    /// </summary>
    public class CompanyDataAccess : ICompanyDataAccess
    {
        private static Database Db
        {
            get { return Database.Current; }
        }

        public Company GetCompany(int id)
        {
            return OfficeDataAccess.ReadCompany(id);
        }

        public void SetCompanyFeature(int companyId, string featureName, bool enabled)
        {
            Db.CompanyFeatures.RemoveAll(f => f.CompanyId == companyId && string.Equals(f.FeatureName, featureName, StringComparison.OrdinalIgnoreCase));
            Db.CompanyFeatures.Add(new Database.CompanyFeatureRow { CompanyId = companyId, FeatureName = featureName, Enabled = enabled });
        }

        /// <summary>
        /// Turns on the set's features, turns off the company's other features and records the set
        /// on the company.
        /// </summary>
        public void SetCompanyFeatureSet(int companyId, int featureSetId)
        {
            if (!Db.FeatureSets.Any(s => s.FeatureSetId == featureSetId))
            {
                throw new ArgumentException("No feature set has the id " + featureSetId + ".", "featureSetId");
            }
            foreach (Database.CompanyFeatureRow row in Db.CompanyFeatures.Where(f => f.CompanyId == companyId).ToList())
            {
                SetCompanyFeature(companyId, row.FeatureName, false);
            }
            foreach (Database.FeatureSetRow feature in Db.FeatureSets.Where(s => s.FeatureSetId == featureSetId))
            {
                SetCompanyFeature(companyId, feature.FeatureName, true);
            }
            int index = Db.Companies.FindIndex(c => c.Id == companyId);
            if (index >= 0)
            {
                Company company = OfficeDataAccess.CopyCompany(Db.Companies[index]);
                company.FeatureSetID = featureSetId;
                Db.Companies[index] = company;
            }
        }
    }
}
