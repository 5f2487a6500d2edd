using System;

namespace Encore.DataContainers
{
    /// <summary>
    /// A VIC (video interaction construct) compliance interaction of a patient.
    /// </summary>
    public class ComplianceVICInteractionData
    {
        public int InteractionID { get; set; }

        public int PatientID { get; set; }

        public DateTime InteractionDate { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        public int DaysWithUsage { get; set; }

        /// <summary>Days with at least four hours of usage.</summary>
        public int CompliantDays { get; set; }
    }
}
