namespace Encore.DataContainers
{
    public class FOSQData
    {
    }
}
