namespace Encore.DataContainers.Settings
{
    public class GridColumnSettings
    {
    }
}
