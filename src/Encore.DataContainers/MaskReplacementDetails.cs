using System;

namespace Encore.DataContainers
{
    /// <summary>
    /// A patient whose mask falls due for replacement.
    /// </summary>
    public class MaskReplacementDetails
    {
        public int PatientID { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Mask { get; set; }

        public DateTime MaskRxDate { get; set; }

        public DateTime ReplacementDate { get; set; }
    }
}
