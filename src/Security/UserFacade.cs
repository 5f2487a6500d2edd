namespace Encore.BL.Security
{
    public class UserFacade
    {
    }
}
