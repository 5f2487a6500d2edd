using System;

namespace Encore.BL.Interface.DataTransferObjects
{
    /// <summary>
    /// A patient of a MyDay list, with the number of items of the listed types the patient has.
    /// </summary>
    public class MyDayPatientInfo
    {
        public int PatientID { get; set; }

        public Guid PatientGuid { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public int ItemCount { get; set; }

        /// <summary>When the patient's latest item of the listed types was created.</summary>
        public DateTime LastItemDate { get; set; }
    }
}
