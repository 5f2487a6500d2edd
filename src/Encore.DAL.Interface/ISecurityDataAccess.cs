namespace Encore.DAL.Interface
{
    public interface ISecurityDataAccess
    {
    }
}
