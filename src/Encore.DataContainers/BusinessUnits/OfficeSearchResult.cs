/*
 * Carries one office search hit: the office's ids, name and type, with a company name, city and
 * state.
 */
using System;

namespace Encore.DataContainers.BusinessUnits
{
    /// <summary>
    /// One row of an office search.
    /// </summary>
    public class OfficeSearchResult
    {
        public int OfficeId { get; set; }

        public Guid OfficeGuid { get; set; }

        public string OfficeName { get; set; }

        public string ExternalId { get; set; }

        public string CompanyName { get; set; }

        public string City { get; set; }

        public string State { get; set; }

        public OfficeTypes OfficeType { get; set; }

        /// <summary>
        /// False means computerized, as OfficeStateFilter splits offices.
        /// </summary>
        public bool IsRegistered { get; set; }
    }
}
