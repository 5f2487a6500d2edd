namespace Encore.CoreExceptions
{
    public class EncoreException : System.Exception
    {
    }
}
