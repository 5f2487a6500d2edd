namespace Encore.DataContainers
{
    /// <summary>
    /// The interaction of a custom questionnaire answered by a patient: which template and version.
    /// </summary>
    public class CustomQuestionnaireInteractionData : InteractionData
    {
        public int QuestionnaireTemplateID { get; set; }

        public string TemplateName { get; set; }

        public int TemplateVersion { get; set; }
    }
}
