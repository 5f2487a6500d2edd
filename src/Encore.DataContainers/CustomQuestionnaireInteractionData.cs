namespace Encore.DataContainers
{
    public class CustomQuestionnaireInteractionData
    {
    }
}
