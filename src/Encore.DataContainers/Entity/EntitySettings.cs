namespace Encore.DataContainers.Entity
{
    public class EntitySettings
    {
    }
}
