namespace Encore.DAL.Interface
{
    public interface IUserDataAccess
    {
    }
}
