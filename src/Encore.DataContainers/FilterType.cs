namespace Encore.DataContainers
{
    public enum FilterType
    {

    }
}
