namespace Encore.DataContainers
{
    public class PatientGroup
    {
    }
}
