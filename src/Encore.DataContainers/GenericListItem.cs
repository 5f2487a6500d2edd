namespace Encore.DataContainers
{
    public class GenericListItem
    {
    }
}
