namespace Encore.DataContainers.Entity
{
    public class EntitySettingDefinitions
    {
    }
}
