namespace Encore.DataContainers
{
    public class Humidifier
    {
    }
}
