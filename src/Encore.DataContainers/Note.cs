namespace Encore.DataContainers
{
    public class Note
    {
    }
}
