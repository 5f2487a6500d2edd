using Encore.DataContainers.BusinessUnits;

namespace Encore.DAL.Interface.ProductSupport
{
    /// <summary>
    /// Data access for companies and their features.
    /// </summary>
    public interface ICompanyDataAccess
    {
        Company GetCompany(int id);

        /// <summary>Turns one feature of the company on or off.</summary>
        void SetCompanyFeature(int companyId, string featureName, bool enabled);

        /// <summary>Gives the company the feature set: its features on, every other feature off.</summary>
        void SetCompanyFeatureSet(int companyId, int featureSetId);
    }
}
