using System;

namespace Encore.DataContainers
{
    /// <summary>
    /// A VIC90 compliance interaction of a patient: the compliance over a coded period.
    /// </summary>
    public class ComplianceVIC90InteractionData
    {
        public int InteractionID { get; set; }

        public int PatientID { get; set; }

        public DateTime InteractionDate { get; set; }

        public string VIC90Code { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        public int DaysWithUsage { get; set; }

        /// <summary>Days with at least four hours of usage.</summary>
        public int CompliantDays { get; set; }
    }
}
