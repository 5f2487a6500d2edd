namespace Encore.BL.Interface.Prescription
{
    public interface IMaskPrescription
    {
    }
}
