namespace Encore.DataContainers
{
    /// <summary>
    /// A Functional Outcomes of Sleep Questionnaire filled in by a patient.
    /// </summary>
    public class FOSQData : InteractionData
    {
    }
}
