namespace Encore.DataContainers
{
    public class Mask
    {
    }
}
