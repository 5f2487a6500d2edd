using System;

namespace Encore.DataContainers
{
    /// <summary>
    /// One interaction with a patient (activation, contact, questionnaire...): who recorded it,
    /// for which patient and company, and when.
    /// </summary>
    public class InteractionData
    {
        public int InteractionID { get; set; }

        public Guid InteractionGUID { get; set; }

        public InteractionTypes InteractionType { get; set; }

        public int PatientID { get; set; }

        public int CreatedByPersonID { get; set; }

        public int InteractionCompanyID { get; set; }

        public DateTime InteractionDate { get; set; }
    }
}
