namespace Encore.DataContainers
{
    public class CrossPatientMedicareDetails
    {
    }
}
