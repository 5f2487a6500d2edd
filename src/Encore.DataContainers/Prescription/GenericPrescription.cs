namespace Encore.DataContainers.Prescription
{
    public class GenericPrescription
    {
    }
}
