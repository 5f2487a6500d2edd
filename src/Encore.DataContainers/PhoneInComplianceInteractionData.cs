using System;

namespace Encore.DataContainers
{
    /// <summary>
    /// Compliance figures a patient phoned in, read from the device display, with the checksum
    /// the device shows beside them.
    /// </summary>
    public class PhoneInComplianceInteractionData
    {
        public int InteractionID { get; set; }

        public int PatientID { get; set; }

        public DateTime InteractionDate { get; set; }

        /// <summary>Days of the period the figures cover.</summary>
        public int TotalDays { get; set; }

        public int DaysWithUsage { get; set; }

        /// <summary>Days with at least four hours of usage.</summary>
        public int CompliantDays { get; set; }

        /// <summary>Usage over the period in whole hours.</summary>
        public int UsageHours { get; set; }

        /// <summary>
        /// Two-digit checksum: (TotalDays + DaysWithUsage + CompliantDays + UsageHours) mod 100.
        /// </summary>
        public int Checksum { get; set; }
    }
}
