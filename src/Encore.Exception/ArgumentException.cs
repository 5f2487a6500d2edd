namespace Encore.Exception
{
    /// <summary>
    /// An argument that the business layer refuses, with the name of the parameter (or of the
    /// value) at fault.
    /// </summary>
    public class ArgumentException : System.ArgumentException
    {
        public ArgumentException(string message, string paramName) : base(message, paramName) { }
    }
}
