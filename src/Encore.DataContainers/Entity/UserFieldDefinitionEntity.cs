namespace Encore.DataContainers.Entity
{
    public class UserFieldDefinitionEntity
    {
    }
}
