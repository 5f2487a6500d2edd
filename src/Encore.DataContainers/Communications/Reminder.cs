namespace Encore.DataContainers.Communications
{
    public class Reminder
    {
    }
}
