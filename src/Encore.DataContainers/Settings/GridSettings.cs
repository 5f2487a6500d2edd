namespace Encore.DataContainers.Settings
{
    public class GridSettings
    {
    }
}
