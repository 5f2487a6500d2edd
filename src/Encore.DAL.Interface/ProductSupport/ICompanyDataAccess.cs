namespace Encore.DAL.Interface.ProductSupport
{
    public interface ICompanyDataAccess
    {
    }
}
