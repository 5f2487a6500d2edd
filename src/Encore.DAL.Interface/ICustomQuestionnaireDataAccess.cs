/*
 * Declares storage for questionnaire templates: reading templates and their questions, saving a
 * template with its questions in one call, switching a template active or inactive, and listing
 * the active templates for a patient.
 */
using System.Collections.Generic;
using Encore.DataContainers.CustomQuestionnaire;

namespace Encore.DAL.Interface
{
    /// <summary>
    /// Data access for questionnaire templates and their questions.
    /// </summary>
    public interface ICustomQuestionnaireDataAccess
    {
        IList<CustomQuestion> GetTemplateQuestions(int questionnaireTemplateID);

        IList<CustomQuestionnaire> GetQuestionnaireTemplates();

        /// <summary>
        /// The template and its question list are passed together to one save call.
        /// </summary>
        void SaveQuestionnaireTemplate(CustomQuestionnaire customQuestionnaire, IList<CustomQuestion> questions);

        /// <summary>
        /// Status is a plain flag: true for active, false for inactive.
        /// </summary>
        void UpdateQuestionnaireTemplateStatus(int questionnaireTemplateID, bool active);

        IList<CustomQuestionnaire> GetActiveTemplates(int patientID);
    }
}
