namespace Encore.DataContainers
{
    /// <summary>
    /// A follow-up form filled in for a patient.
    /// </summary>
    public class FollowUpFormData : InteractionData
    {
    }
}
