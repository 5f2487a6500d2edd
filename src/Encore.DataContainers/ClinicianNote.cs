using Encore.DataContainers.People;

namespace Encore.DataContainers
{
    /// <summary>
    /// A note addressed to a clinician.
    /// </summary>
    public class ClinicianNote : Note
    {
        public ClinicianNote()
        {
            this.Type = NoteType.CLINICIAN;
        }

        public ClinicalUser Recipient { get; set; }
    }
}
