namespace Encore.DataContainers.Communications
{
    public class ContactReasonData
    {
    }
}
