namespace Encore.CoreExceptions
{
    public class EncoreSystemException : System.Exception
    {
    }
}
