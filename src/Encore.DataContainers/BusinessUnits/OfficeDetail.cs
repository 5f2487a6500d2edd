namespace Encore.DataContainers.BusinessUnits
{
    /// <summary>
    /// The editable details of an office, as the office maintenance pages save them.
    /// </summary>
    public class OfficeDetail
    {
        public OfficeDetail()
        {
            this.Address = new Address();
        }

        public int OfficeId { get; set; }

        public int CompanyId { get; set; }

        public string OfficeName { get; set; }

        public string ExternalID { get; set; }

        public OfficeTypes OfficeType { get; set; }

        public Address Address { get; set; }

        public int TimeZoneId { get; set; }
    }
}
