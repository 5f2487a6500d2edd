using Encore.DAL.Interface.ProductSupport;
using Encore.DI;

namespace Encore.Features
{
    /// <summary>
    /// Turns company features on and off and applies feature sets. The features are kept in the
    /// data tier through the company data access.
    /// </summary>
    public static class FeatureManager
    {
        private static ICompanyDataAccess DataAccess
        {
            get { return (ICompanyDataAccess)DIContext.GetObject("ProductSupport.CompanyDataAccess"); }
        }

        public static void EnableCompanyFeature(int companyId, string featureName)
        {
            DataAccess.SetCompanyFeature(companyId, featureName, true);
        }

        public static void DisableCompanyFeature(int companyId, string featureName)
        {
            DataAccess.SetCompanyFeature(companyId, featureName, false);
        }

        public static void SetCompanyFeatureSet(int companyId, int featureSetId)
        {
            DataAccess.SetCompanyFeatureSet(companyId, featureSetId);
        }
    }
}
