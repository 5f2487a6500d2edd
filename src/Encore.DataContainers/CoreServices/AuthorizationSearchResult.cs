namespace Encore.DataContainers.CoreServices
{
    public class AuthorizationSearchResult
    {
    }
}
