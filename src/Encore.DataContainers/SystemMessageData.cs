namespace Encore.DataContainers
{
    public class SystemMessageData
    {
    }
}
