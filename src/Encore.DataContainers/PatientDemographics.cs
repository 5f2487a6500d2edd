namespace Encore.DataContainers
{
    public class PatientDemographics
    {
    }
}
