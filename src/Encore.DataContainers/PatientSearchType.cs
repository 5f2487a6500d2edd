namespace Encore.DataContainers
{
    public enum PatientSearchType
    {
        LastName
    }
}
