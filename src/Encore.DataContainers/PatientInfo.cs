namespace Encore.DataContainers
{
    public class PatientInfo
    {
    }
}
