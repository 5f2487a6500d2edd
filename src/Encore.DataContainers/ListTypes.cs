namespace Encore.DataContainers
{
    public enum ListTypes
    {
        Accessories,
        Center,
        ContactReason,
        ContactType,
        Humidifier,
        InsuranceProvider,
        Masks,
        Physician
    }
}
