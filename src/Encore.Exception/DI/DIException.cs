namespace Encore.Exception.DI
{
    /// <summary>
    /// Thrown by the DI context when an object is asked for under a name that is not registered
    /// or whose registered type cannot be created.
    /// </summary>
    public class DIException : System.Exception
    {
        public DIException(string message) : base(message) { }

        public DIException(string message, System.Exception innerException) : base(message, innerException) { }
    }
}
