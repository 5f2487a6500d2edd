namespace Encore.DataContainers.Settings
{
    public class GridViewColumn
    {
    }
}
