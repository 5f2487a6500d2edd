namespace Encore.DAL.Interface
{
    public interface IPCMDataAccess
    {
    }
}
