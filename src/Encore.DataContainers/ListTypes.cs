namespace Encore.DataContainers
{
    /// <summary>
    /// The user-maintained lists; the value is the list type id under which External IDs are kept.
    /// </summary>
    public enum ListTypes
    {
        ContactType = 1,
        ContactReason = 2,
        InsuranceProvider = 3,
        Physician = 4,
        Center = 5,
        Humidifier = 6,
        Masks = 7,
        Accessories = 8
    }
}
