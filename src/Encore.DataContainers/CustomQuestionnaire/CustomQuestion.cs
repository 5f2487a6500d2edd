namespace Encore.DataContainers.CustomQuestionnaire
{
    public class CustomQuestion
    {
    }
}
