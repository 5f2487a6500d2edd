namespace Encore.DataContainers.Communications
{
    public class ContactTypeData
    {
    }
}
