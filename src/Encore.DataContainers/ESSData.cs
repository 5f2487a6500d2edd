namespace Encore.DataContainers
{
    public class ESSData
    {
    }
}
