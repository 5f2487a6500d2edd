namespace Encore.DataContainers.Communications
{
    public class ContactData
    {
    }
}
