namespace Encore.DAL.Interface.CoreServices
{
    public interface IExternalEntityDataAccess
    {
    }
}
