using System;

namespace Encore.Validation
{
    /// <summary>
    /// Guards for method arguments.
    /// </summary>
    public static class ArgumentValidation
    {
        /// <summary>Throws ArgumentNullException when the argument is null.</summary>
        public static void CheckForNullReference(object variable, string variableName)
        {
            if (variable == null)
            {
                throw new ArgumentNullException(variableName);
            }
        }

        /// <summary>Throws ArgumentNullException for a null string and ArgumentException for an empty one.</summary>
        public static void CheckForEmptyString(string variable, string variableName)
        {
            CheckForNullReference(variable, variableName);
            if (variable.Length == 0)
            {
                throw new ArgumentException("The value may not be an empty string.", variableName);
            }
        }
    }
}
