namespace Encore.DAL.Interface
{
    public interface IRIAdminDataAccess
    {
    }
}
