namespace Encore.DAL.Interface
{
    public interface IOfficeDataAccess
    {
    }
}
