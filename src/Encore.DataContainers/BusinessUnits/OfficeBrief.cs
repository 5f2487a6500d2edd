namespace Encore.DataContainers.BusinessUnits
{
    /// <summary>
    /// An office with the number of its users, as text.
    /// </summary>
    public class OfficeBrief
    {
        public int OfficeId { get; set; }

        public string OfficeName { get; set; }

        public string QuantityOfficeUsers { get; set; }
    }
}
