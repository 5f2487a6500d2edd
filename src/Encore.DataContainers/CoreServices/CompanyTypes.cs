namespace Encore.DataContainers.CoreServices
{
    /// <summary>
    /// The kinds of company: equipment providers (DME), sleep labs and physician practices.
    /// </summary>
    public enum CompanyTypes
    {
        DME,
        SleepLab,
        Physician
    }
}
