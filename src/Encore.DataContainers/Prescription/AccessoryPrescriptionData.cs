namespace Encore.DataContainers.Prescription
{
    public class AccessoryPrescriptionData
    {
    }
}
