namespace Encore.DAL.Interface
{
    public interface IBusinessReportDataAccess
    {
    }
}
