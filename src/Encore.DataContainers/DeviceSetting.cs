namespace Encore.DataContainers
{
    public class DeviceSetting
    {
    }
}
