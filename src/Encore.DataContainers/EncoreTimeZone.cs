namespace Encore.DataContainers
{
    /// <summary>
    /// A time zone of the product's list, with its offset from UTC in hours.
    /// </summary>
    public class EncoreTimeZone
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public double TimeZoneOffset { get; set; }
    }
}
