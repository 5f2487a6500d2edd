namespace Encore.DataContainers.Communications
{
    public class ReminderTemplate
    {
    }
}
