namespace Encore.DataContainers.People
{
    public class UserManagementDetails
    {
    }
}
