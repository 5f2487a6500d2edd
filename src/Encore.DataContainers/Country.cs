namespace Encore.DataContainers
{
    public enum Country
    {
        CA,
        US
    }
}
