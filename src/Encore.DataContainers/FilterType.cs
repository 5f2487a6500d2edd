namespace Encore.DataContainers
{
    /// <summary>
    /// Which patients a patient list holds: all of them, or only the active or inactive ones.
    /// </summary>
    public enum FilterType
    {
        All,
        Active,
        Inactive
    }
}
