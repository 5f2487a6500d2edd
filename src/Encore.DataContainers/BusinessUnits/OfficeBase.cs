namespace Encore.DataContainers.BusinessUnits
{
    public class OfficeBase
    {
    }
}
