// Stands in for the SQL Server data tier (Encore.DAL.SQLServer): questionnaire templates and
// their questions, on the tables of Database.Reminder.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using Encore.DAL.Interface;
using Encore.DataContainers.CustomQuestionnaire;
using Encore.DataContainers.Security;

namespace Encore.DAL.SQLServer
{
    /// <summary>
    /// Questionnaire templates of the companies: saved with their questions, listed for the
    /// signed-in user's company, switched active or inactive, and offered to a patient when active
    /// in the patient's company.
    /// </summary>
    public class CustomQuestionnaireDataAccess : ICustomQuestionnaireDataAccess
    {
        private static Database Db
        {
            get { return Database.Current; }
        }

        /// <summary>The template's questions in their order.</summary>
        public IList<CustomQuestion> GetTemplateQuestions(int questionnaireTemplateID)
        {
            return Db.QuestionnaireQuestions.Where(q => q.QuestionnaireTemplateID == questionnaireTemplateID)
                .OrderBy(q => q.QuestionOrder).ThenBy(q => q.QuestionID)
                .Select(Database.Copy).ToList();
        }

        /// <summary>The templates of the signed-in user's company, by name.</summary>
        public IList<CustomQuestionnaire> GetQuestionnaireTemplates()
        {
            return OfCompany(Database.CurrentCompanyId).ToList();
        }

        /// <summary>
        /// Inserts a new template (id 0) as version 1 for its company, the signed-in user's when it
        /// names none, or saves a stored one as its next version; the questions replace the stored
        /// ones, numbered in list order where they carry no order. Ids and version are set on the arguments.
        /// </summary>
        public void SaveQuestionnaireTemplate(CustomQuestionnaire customQuestionnaire, IList<CustomQuestion> questions)
        {
            int index = Db.QuestionnaireTemplates.FindIndex(t => t.QuestionnaireTemplateID == customQuestionnaire.QuestionnaireTemplateID);
            if (customQuestionnaire.QuestionnaireTemplateID == 0 || index < 0)
            {
                customQuestionnaire.QuestionnaireTemplateID = Db.NextIdentity("QuestionnaireTemplates");
                customQuestionnaire.Version = 1;
                if (customQuestionnaire.CompanyId == 0)
                {
                    customQuestionnaire.CompanyId = Database.CurrentCompanyId;
                }
                Db.QuestionnaireTemplates.Add(Database.Copy(customQuestionnaire));
            }
            else
            {
                CustomQuestionnaire stored = Db.QuestionnaireTemplates[index];
                customQuestionnaire.Version = stored.Version + 1;
                customQuestionnaire.CompanyId = stored.CompanyId;
                Db.QuestionnaireTemplates[index] = Database.Copy(customQuestionnaire);
            }

            int templateId = customQuestionnaire.QuestionnaireTemplateID;
            Db.QuestionnaireQuestions.RemoveAll(q => q.QuestionnaireTemplateID == templateId);
            int order = 0;
            foreach (CustomQuestion question in questions)
            {
                order++;
                if (question.QuestionID == 0)
                {
                    question.QuestionID = Db.NextIdentity("QuestionnaireQuestions");
                }
                if (question.QuestionOrder == 0)
                {
                    question.QuestionOrder = order;
                }
                question.QuestionnaireTemplateID = templateId;
                CustomQuestion row = Database.Copy(question);
                row.Answer = null;
                Db.QuestionnaireQuestions.Add(row);
            }
        }

        public void UpdateQuestionnaireTemplateStatus(int questionnaireTemplateID, bool active)
        {
            int index = Db.QuestionnaireTemplates.FindIndex(t => t.QuestionnaireTemplateID == questionnaireTemplateID);
            if (index >= 0)
            {
                CustomQuestionnaire row = Database.Copy(Db.QuestionnaireTemplates[index]);
                row.Active = active;
                Db.QuestionnaireTemplates[index] = row;
            }
        }

        /// <summary>The active templates of the patient's company, by name.</summary>
        public IList<CustomQuestionnaire> GetActiveTemplates(int patientID)
        {
            PatientRow patient = PatientDataAccess.Row(patientID);
            if (patient == null)
            {
                return new List<CustomQuestionnaire>();
            }
            return OfCompany(patient.CompanyId).Where(t => t.Active).ToList();
        }

        private static IEnumerable<CustomQuestionnaire> OfCompany(int companyId)
        {
            return Db.QuestionnaireTemplates.Where(t => t.CompanyId == companyId)
                .OrderBy(t => t.Name, StringComparer.OrdinalIgnoreCase).ThenBy(t => t.QuestionnaireTemplateID)
                .Select(Database.Copy).ToList();
        }
    }
}
