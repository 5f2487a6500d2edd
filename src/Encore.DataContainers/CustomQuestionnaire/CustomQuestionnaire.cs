namespace Encore.DataContainers.CustomQuestionnaire
{
    public class CustomQuestionnaire
    {
    }
}
