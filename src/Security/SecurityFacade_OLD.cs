namespace Encore.BL.Security
{
    public class SecurityFacade_OLD
    {
    }
}
