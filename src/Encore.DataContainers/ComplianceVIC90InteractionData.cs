using System;

namespace Encore.DataContainers
{
    /// <summary>
    /// A VIC90 compliance interaction of a patient.
    /// </summary>
    public class ComplianceVIC90InteractionData
    {
        public int InteractionID { get; set; }

        public int PatientID { get; set; }

        public DateTime InteractionDate { get; set; }
    }
}
