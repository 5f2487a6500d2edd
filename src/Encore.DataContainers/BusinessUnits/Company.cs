namespace Encore.DataContainers.BusinessUnits
{
    public class Company
    {
    }
}
