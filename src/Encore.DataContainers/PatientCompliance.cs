using System;

namespace Encore.DataContainers
{
    /// <summary>
    /// Summarised compliance of a patient over the therapy sessions held for them.
    /// </summary>
    public class PatientCompliance
    {
        public int PatientID { get; set; }

        public DateTime? FirstComplianceDate { get; set; }

        public DateTime? LastComplianceDate { get; set; }

        /// <summary>Days with any therapy usage.</summary>
        public int DaysWithUsage { get; set; }

        /// <summary>Days with at least four hours of usage.</summary>
        public int CompliantDays { get; set; }

        /// <summary>Total usage in hours.</summary>
        public double TotalUsageHours { get; set; }
    }
}
