namespace Encore.DataContainers
{
    public class PatientCompliance
    {
    }
}
