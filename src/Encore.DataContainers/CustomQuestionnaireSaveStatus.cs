namespace Encore.DataContainers
{
    /// <summary>
    /// The outcome of saving a patient's custom questionnaire responses.
    /// </summary>
    public enum CustomQuestionnaireSaveStatus
    {
        Success,
        TemplateNotFound,
        PatientNotFound
    }
}
