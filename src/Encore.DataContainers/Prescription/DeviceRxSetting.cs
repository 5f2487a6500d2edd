namespace Encore.DataContainers.Prescription
{
    public class DeviceRxSetting
    {
    }
}
