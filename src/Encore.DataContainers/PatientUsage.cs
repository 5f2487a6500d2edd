namespace Encore.DataContainers
{
    public class PatientUsage
    {
    }
}
