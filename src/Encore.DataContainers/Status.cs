namespace Encore.DataContainers
{
    public enum Status
    {
        All
    }
}
