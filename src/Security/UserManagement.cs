namespace Encore.BL.Security
{
    public class UserManagement
    {
    }
}
