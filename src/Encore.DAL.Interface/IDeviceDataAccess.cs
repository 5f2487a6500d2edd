namespace Encore.DAL.Interface
{
    public interface IDeviceDataAccess
    {
    }
}
