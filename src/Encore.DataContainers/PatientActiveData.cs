namespace Encore.DataContainers
{
    public class PatientActiveData
    {
    }
}
