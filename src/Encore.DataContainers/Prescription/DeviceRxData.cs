namespace Encore.DataContainers.Prescription
{
    public class DeviceRxData
    {
    }
}
