namespace Encore.DAL.Interface
{
    public interface IPersonDataAccess
    {
    }
}
