namespace Encore.DataContainers
{
    public enum CustomQuestionnaireSaveStatus
    {

    }
}
