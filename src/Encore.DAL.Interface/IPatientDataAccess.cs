namespace Encore.DAL.Interface
{
    public interface IPatientDataAccess
    {
    }
}
