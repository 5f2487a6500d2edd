namespace Encore.BL
{
    public class CPAPDeviceManagement
    {
    }
}
