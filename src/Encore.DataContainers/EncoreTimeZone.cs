namespace Encore.DataContainers
{
    public class EncoreTimeZone
    {
    }
}
