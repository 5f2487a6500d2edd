namespace Encore.DataContainers.BusinessUnits
{
    public class OfficeBrief
    {
    }
}
