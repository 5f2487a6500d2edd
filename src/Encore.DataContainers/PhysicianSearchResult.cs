namespace Encore.DataContainers
{
    /// <summary>
    /// One physician found by a patient's physician search, with the number of patients assigned.
    /// </summary>
    public class PhysicianSearchResult
    {
        public int PhysicianID { get; set; }

        public string FullName { get; set; }

        public int PatientCount { get; set; }
    }
}
