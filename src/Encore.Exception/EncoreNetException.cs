namespace Encore.Exception
{
    /// <summary>
    /// A failure of the business layer that its callers are meant to show or log.
    /// </summary>
    public class EncoreNetException : System.Exception
    {
        public EncoreNetException(string message) : base(message) { }

        public EncoreNetException(string message, System.Exception innerException) : base(message, innerException) { }

        /// <summary>A failure raised in the given type, which becomes the exception's Source.</summary>
        public EncoreNetException(string message, System.Type sourceType) : base(message)
        {
            this.Source = sourceType.FullName;
        }
    }
}
