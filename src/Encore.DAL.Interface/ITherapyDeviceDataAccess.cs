namespace Encore.DAL.Interface
{
    public interface ITherapyDeviceDataAccess
    {
    }
}
