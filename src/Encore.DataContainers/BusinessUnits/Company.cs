using Encore.DataContainers.CoreServices;

namespace Encore.DataContainers.BusinessUnits
{
    /// <summary>
    /// A customer company: its name, account ids, the country it ships to and its feature set.
    /// </summary>
    public class Company
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string SoldToCompanyId { get; set; }

        public string ShipToCompanyId { get; set; }

        public Country ShippedToCountry { get; set; }

        public int FeatureSetID { get; set; }

        public CompanyTypes Type { get; set; }

        public bool AccountWizardCompleted { get; set; }
    }
}
