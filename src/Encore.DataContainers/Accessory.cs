namespace Encore.DataContainers
{
    public class Accessory
    {
    }
}
