namespace Encore.DataContainers
{
    public class PhysicianSearchResult
    {
    }
}
