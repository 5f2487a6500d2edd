namespace Encore.DataContainers.BusinessUnits
{
    public class OfficeDetail
    {
    }
}
