namespace Encore.DataContainers
{
    /// <summary>
    /// A postal address, as an office holds it.
    /// </summary>
    public class Address
    {
        public string Street1 { get; set; }

        public string Street2 { get; set; }

        public string City { get; set; }

        public string State { get; set; }

        public string PostalCode { get; set; }
    }
}
