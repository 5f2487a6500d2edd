namespace Encore.Exception
{
    public class EncoreNetException : System.Exception
    {
    }
}
