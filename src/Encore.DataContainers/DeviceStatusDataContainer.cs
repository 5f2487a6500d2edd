namespace Encore.DataContainers
{
    public class DeviceStatusDataContainer
    {
    }
}
