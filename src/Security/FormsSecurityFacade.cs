namespace Encore.BL.Security
{
    public class FormsSecurityFacade
    {
    }
}
