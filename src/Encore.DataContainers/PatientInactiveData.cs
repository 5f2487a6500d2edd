namespace Encore.DataContainers
{
    public class PatientInactiveData
    {
    }
}
