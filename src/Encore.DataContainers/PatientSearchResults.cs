namespace Encore.DataContainers
{
    public class PatientSearchResults
    {
    }
}
