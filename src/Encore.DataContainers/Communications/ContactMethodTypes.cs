namespace Encore.DataContainers.Communications
{
    /// <summary>
    /// The kinds of contact method a person has.
    /// </summary>
    public enum ContactMethodTypes
    {
        PhoneHome
    }
}
