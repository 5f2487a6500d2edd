namespace Encore.DataContainers.Communications
{
    public class ReminderGroup
    {
    }
}
