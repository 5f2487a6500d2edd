/*
 * Wraps the custom questionnaire data access in a lazily created singleton, so all callers share
 * one instance. Each method passes its arguments straight to the data layer and returns its result
 * unchanged. The data access object is resolved from the dependency-injection context by name on
 * first use.
 */
using System;
using System.Collections.Generic;
using Encore.DAL.Interface;
using Encore.Exception;
using Encore.DataContainers.CustomQuestionnaire;
using Encore.DI;

namespace Encore.BL
{
    public class CustomQuestionnaireManagement
    {
        private ICustomQuestionnaireDataAccess _cqda;
        /// <summary>
        /// Guards only the creation of _cqm. Calls made after that take no lock.
        /// </summary>
        private static object _singletonLock = new object();
        /// <summary>
        /// Stays null until the first successful GetInstance call and is never replaced afterwards.
        /// </summary>
        private static CustomQuestionnaireManagement _cqm = null;

        private CustomQuestionnaireManagement(ICustomQuestionnaireDataAccess customQuestionnaireDataAccess)
        {
            _cqda = customQuestionnaireDataAccess;
        }

        public static CustomQuestionnaireManagement GetInstance()
        {
            try
            {
                // The null check is repeated inside the lock, so concurrent first calls create
                // one instance.
                if (_cqm == null)
                {
                    lock (_singletonLock)
                    {
                        if (_cqm == null)
                        {
                            ICustomQuestionnaireDataAccess cqda = (ICustomQuestionnaireDataAccess)DIContext.GetObject("CustomQuestionnaireDataAccess");
                            _cqm = new CustomQuestionnaireManagement(cqda);
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                // Any failure while resolving or casting the data access object lands here.
                // Because _cqm is still null, a later call retries creation.
                throw new DataAccessException("MyDayManagement::Factory could not connect to database", e);
            }

            return _cqm;
        }

        public IList<CustomQuestion> GetTemplateQuestions(int questionnaireTemplateID)
        {
            return _cqda.GetTemplateQuestions(questionnaireTemplateID);
        }

        public IList<CustomQuestionnaire> GetQuestionnaireTemplates()
        {
            return _cqda.GetQuestionnaireTemplates();
        }

        public void SaveQuestionnaireTemplate(CustomQuestionnaire customQuestionnaire, IList<CustomQuestion> questions)
        {
            _cqda.SaveQuestionnaireTemplate(customQuestionnaire, questions);
        }

        public void UpdateQuestionnaireTemplateStatus(int questionnaireTemplateID, bool active)
        {
            _cqda.UpdateQuestionnaireTemplateStatus(questionnaireTemplateID, active);
        }

        public IList<CustomQuestionnaire> GetActiveTemplates(int patientID)
        {
            return _cqda.GetActiveTemplates(patientID);
        }
    }
}
