namespace Encore.Exception
{
    /// <summary>
    /// Thrown when the data tier cannot be reached or a data-access object cannot be created; the original exception is kept as the inner exception.
    /// </summary>
    public class DataAccessException : System.Exception
    {
        public DataAccessException(string message, System.Exception innerException) : base(message, innerException) { }
    }
}
