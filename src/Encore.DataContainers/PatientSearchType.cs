namespace Encore.DataContainers
{
    /// <summary>
    /// Which patients a search covers: the patient field matched by the search criteria.
    /// </summary>
    public enum PatientSearchType
    {
        LastName
    }
}
