namespace Encore.DataContainers.Entity
{
    public class EntitySetting
    {
    }
}
