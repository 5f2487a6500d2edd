namespace Encore.DataContainers
{
    /// <summary>
    /// An Epworth Sleepiness Scale questionnaire filled in by a patient.
    /// </summary>
    public class ESSData : InteractionData
    {
    }
}
