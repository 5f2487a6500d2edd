namespace Encore.DAL.Interface.Prescription
{
    public interface IAccessoryPrescriptionDataAccess
    {
    }
}
