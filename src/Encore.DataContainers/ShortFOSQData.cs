namespace Encore.DataContainers
{
    /// <summary>
    /// A short Functional Outcomes of Sleep Questionnaire filled in by a patient.
    /// </summary>
    public class ShortFOSQData : InteractionData
    {
    }
}
