namespace Encore.DataContainers
{
    /// <summary>
    /// The kinds of patient interaction; the values match the therapy-data library's InteractionTypes.
    /// </summary>
    public enum InteractionTypes
    {
        Undefined = 0,
        PhoneIn = 2,
        VIC = 3,
        VIC90 = 4,
        PatientActive = 5,
        PatientInactive = 6
    }
}
