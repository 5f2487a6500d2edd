namespace Encore.DataContainers.Entity
{
    public interface IEntitySettings
    {
    }
}
