namespace Encore.DataContainers
{
    /// <summary>
    /// A named group of a company's patients.
    /// </summary>
    public class PatientGroup
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }
}
