namespace Encore.DataContainers.Prescription
{
    public class HumidifierPrescriptionData
    {
    }
}
