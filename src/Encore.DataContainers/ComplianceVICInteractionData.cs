using System;

namespace Encore.DataContainers
{
    /// <summary>
    /// A VIC compliance interaction of a patient.
    /// </summary>
    public class ComplianceVICInteractionData
    {
        public int InteractionID { get; set; }

        public int PatientID { get; set; }

        public DateTime InteractionDate { get; set; }
    }
}
