namespace Encore.DAL.Interface
{
    public interface IPatientTherapyDataDataAccess
    {
    }
}
