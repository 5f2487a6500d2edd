namespace Encore.DataContainers
{
    /// <summary>
    /// The interaction recorded when a patient is activated.
    /// </summary>
    public class PatientActiveData : InteractionData
    {
        public PatientActiveData()
        {
            this.InteractionType = InteractionTypes.PatientActive;
        }
    }
}
