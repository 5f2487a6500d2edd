namespace Encore.DataContainers.CoreServices
{
    public enum OfficeSearchType
    {

    }
}
