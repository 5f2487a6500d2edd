namespace Encore.Validation
{
    public class Validator
    {
    }
}
