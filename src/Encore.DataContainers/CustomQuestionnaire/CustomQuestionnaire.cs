namespace Encore.DataContainers.CustomQuestionnaire
{
    /// <summary>
    /// A company's questionnaire template; its questions are held apart (CustomQuestion).
    /// </summary>
    public class CustomQuestionnaire
    {
        /// <summary>Identity of the template; 0 for a template not yet saved.</summary>
        public int QuestionnaireTemplateID { get; set; }

        public string Name { get; set; }

        /// <summary>1 when first saved, raised by one on each later save.</summary>
        public int Version { get; set; }

        /// <summary>Only active templates are offered for patients.</summary>
        public bool Active { get; set; }

        /// <summary>The company the template belongs to.</summary>
        public int CompanyId { get; set; }
    }
}
