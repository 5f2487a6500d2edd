namespace Encore.DataContainers.Prescription
{
    public class MaskPrescriptionData
    {
    }
}
