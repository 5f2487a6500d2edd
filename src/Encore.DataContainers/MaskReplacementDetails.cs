namespace Encore.DataContainers
{
    public class MaskReplacementDetails
    {
    }
}
