namespace Encore.DataContainers
{
    public class DeviceData
    {
    }
}
