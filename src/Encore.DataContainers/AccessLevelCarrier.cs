namespace Encore.DataContainers
{
    public class AccessLevelCarrier<T>
    {
    }
}
