namespace Encore.DataContainers.BusinessUnits
{
    /// <summary>
    /// A sleep lab and the number of records that depend on it.
    /// </summary>
    public class SleepLabDependancies
    {
        public int SleepLabId { get; set; }
        /// <summary>Patients whose sleep lab it is.</summary>
        public int PatientCount { get; set; }
        /// <summary>Physicians whose practice it is.</summary>
        public int PhysicianCount { get; set; }
    }
}
