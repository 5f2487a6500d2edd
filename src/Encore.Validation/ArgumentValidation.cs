namespace Encore.Validation
{
    public class ArgumentValidation
    {
    }
}
