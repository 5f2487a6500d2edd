namespace Encore.DataContainers.CoreServices
{
    public enum CompanyTypes
    {

    }
}
