namespace Encore.CoreExceptions
{
    /// <summary>
    /// A system-level failure of the product, such as an account that could not be created.
    /// </summary>
    public class EncoreSystemException : EncoreException
    {
        public EncoreSystemException(string message, System.Exception innerException) : base(message, innerException) { }
    }
}
