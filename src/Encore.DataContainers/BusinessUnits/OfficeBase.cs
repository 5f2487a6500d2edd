using System;

namespace Encore.DataContainers.BusinessUnits
{
    /// <summary>
    /// The base information of an office, as office lists show it.
    /// </summary>
    public class OfficeBase
    {
        public int OfficeId { get; set; }

        public Guid OfficeGuid { get; set; }

        public string OfficeName { get; set; }

        public string ExternalId { get; set; }

        public OfficeTypes OfficeType { get; set; }

        public bool IsRegistered { get; set; }
    }
}
