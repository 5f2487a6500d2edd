namespace Encore.DataContainers.SR
{
    /// <summary>
    /// The person who accepted a resupply agreement on the company's behalf.
    /// </summary>
    public class SRLicenseAgreedUser
    {
        public string UserName { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Title { get; set; }
    }
}
