namespace Encore.DataContainers
{
    public enum AccessLevelTypes
    {
        Read
    }
}
