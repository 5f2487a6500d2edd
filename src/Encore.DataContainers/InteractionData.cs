namespace Encore.DataContainers
{
    public class InteractionData
    {
    }
}
