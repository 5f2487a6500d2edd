namespace Encore.DAL.Interface.Reporting
{
    public interface ITherapyDataAccess
    {
    }
}
