namespace Encore.DataContainers
{
    /// <summary>
    /// The interaction recorded when a patient is inactivated.
    /// </summary>
    public class PatientInactiveData : InteractionData
    {
        public PatientInactiveData()
        {
            this.InteractionType = InteractionTypes.PatientInactive;
        }
    }
}
