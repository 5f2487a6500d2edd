namespace Encore.DAL.Interface
{
    public interface IListDataAccess
    {
    }
}
