namespace Encore.DataContainers
{
    /// <summary>
    /// One row of a patient list: the patient's name and usage score.
    /// </summary>
    public class PatientUsage
    {
        public int PatientID { get; set; }

        public string FullName { get; set; }

        public int UsageDays { get; set; }

        public float UsagePercent { get; set; }
    }
}
