namespace Encore.DataContainers
{
    public enum InteractionTypes
    {

    }
}
