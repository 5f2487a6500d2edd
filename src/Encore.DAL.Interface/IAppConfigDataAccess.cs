namespace Encore.DAL.Interface
{
    public interface IAppConfigDataAccess
    {
    }
}
