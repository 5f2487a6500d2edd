namespace Encore.DataContainers
{
    public class EncoreListItem
    {
    }
}
