namespace Encore.Exception
{
    public class DataAccessException : System.Exception
    {
    }
}
