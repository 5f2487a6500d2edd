namespace Encore.DataContainers
{
    public class ShortFOSQData
    {
    }
}
