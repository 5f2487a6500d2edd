namespace Encore.DataContainers
{
    /// <summary>
    /// The kinds of office: DME providers, sleep labs (full-service ones included), and LocalCare
    /// offices.
    /// </summary>
    public enum OfficeTypes
    {
        DME = 1,
        SleepLab = 2,
        LocalCare = 3,
        FullServiceSleepLab = 4
    }
}
