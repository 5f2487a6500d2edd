namespace Encore.DataContainers.Settings
{
    public class GridView
    {
    }
}
