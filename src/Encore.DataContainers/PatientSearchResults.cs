namespace Encore.DataContainers
{
    /// <summary>
    /// One row of a patient search.
    /// </summary>
    public class PatientSearchResults
    {
        public int PatientID { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string CompanyPatientId { get; set; }

        public bool Active { get; set; }
    }
}
