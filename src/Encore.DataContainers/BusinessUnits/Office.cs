namespace Encore.DataContainers.BusinessUnits
{
    public class Office
    {
    }
}
