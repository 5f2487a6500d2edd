namespace Encore.DataContainers
{
    public class FollowUpFormData
    {
    }
}
