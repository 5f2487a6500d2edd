namespace Encore.DataContainers.People
{
    /// <summary>
    /// A clinician who looks after patients, registered or kept on a company's list.
    /// </summary>
    public class ClinicalUser
    {
        public ClinicalUser()
        {
            this.AssociatedPerson = new Person();
        }

        /// <summary>The person; its Id and GUID are the clinician's.</summary>
        public Person AssociatedPerson { get; set; }
        public string ExternalId { get; set; }
    }
}
