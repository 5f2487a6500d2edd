namespace Encore.DataContainers.Entity.EntitySettingDefinition
{
    public class SettingDefinition
    {
    }
}
