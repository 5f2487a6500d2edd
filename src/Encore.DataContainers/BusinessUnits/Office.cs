using System;

namespace Encore.DataContainers.BusinessUnits
{
    /// <summary>
    /// An office of a company: a DME office, a sleep lab or a LocalCare office, registered or not.
    /// </summary>
    public class Office
    {
        public Office()
        {
            this.Address = new Address();
        }

        public int Id { get; set; }

        public Guid OfficeGuid { get; set; }

        public string Name { get; set; }

        public string ExternalId { get; set; }

        public OfficeTypes Type { get; set; }

        /// <summary>Whether the office is registered (uses the product itself).</summary>
        public bool IsRegistered { get; set; }

        /// <summary>Whether the office is to be registered when it is saved.</summary>
        public bool ToBeRegistered { get; set; }

        public Company ParentCompany { get; set; }

        public Address Address { get; set; }

        /// <summary>The id of the office's time zone in the time zone list.</summary>
        public int TimeZoneId { get; set; }
    }
}
