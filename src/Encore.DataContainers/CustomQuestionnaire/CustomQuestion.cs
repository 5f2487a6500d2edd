namespace Encore.DataContainers.CustomQuestionnaire
{
    /// <summary>
    /// One question of a questionnaire template, with a patient's answer where one is given.
    /// </summary>
    public class CustomQuestion
    {
        public int QuestionID { get; set; }

        public int QuestionnaireTemplateID { get; set; }

        public string QuestionText { get; set; }

        /// <summary>Position of the question in its template, from 1.</summary>
        public int QuestionOrder { get; set; }

        /// <summary>The patient's answer, when the question comes with responses.</summary>
        public string Answer { get; set; }
    }
}
