namespace Encore.DataContainers.BusinessUnits
{
    public class SleepLabDependancies
    {
    }
}
