namespace Encore.DataContainers
{
    public enum OfficeTypes
    {
        DME,
        SleepLab
    }
}
