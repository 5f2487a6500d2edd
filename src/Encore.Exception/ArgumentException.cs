namespace Encore.Exception
{
    public class ArgumentException : System.Exception
    {
    }
}
