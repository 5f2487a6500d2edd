namespace Encore.CoreExceptions
{
    /// <summary>
    /// The general exception of the product, with the failure it wraps as the inner exception.
    /// </summary>
    public class EncoreException : System.Exception
    {
        public EncoreException(string message) : base(message) { }

        public EncoreException(string message, System.Exception innerException) : base(message, innerException) { }
    }
}
