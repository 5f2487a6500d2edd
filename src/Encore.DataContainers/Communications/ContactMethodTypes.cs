namespace Encore.DataContainers.Communications
{
    public enum ContactMethodTypes
    {
        PhoneHome
    }
}
