using System;

namespace LanlaTec.Common.Exceptions
{
    /// <summary>
    /// Creates the exceptions for strings that are null, empty or that do not match a regex.
    /// </summary>
    public static class ExceptionsHelper
    {

        #region Methods

        /// <summary>
        /// Gets the exception for a null or empty string supplied as the argument named argumentName.
        /// </summary>
        public static Exception GetStringArgumentException(string argumentName, string value)
        {
            if (value == null)
                return new ArgumentNullException(argumentName);

            return new EmptyStringArgumentException(argumentName);
        }

        /// <summary>
        /// Gets the exception for a null or empty string named name.
        /// </summary>
        public static Exception GetStringException(string name, string value)
        {
            return GetStringException(name, value, null);
        }

        /// <summary>
        /// Gets the exception for a null, empty or, when regex is supplied, not matching string named name.
        /// </summary>
        public static Exception GetStringException(string name, string value, string regex)
        {
            if (value == null)
                return new NullReferenceException(GetNullStringMessage(name));

            if (value.Length == 0)
                return new EmptyStringException(name);

            return new InvalidStringException(name, value, regex);
        }

        internal static string GetNullStringMessage(string name)
        {
            return String.Format("The {0} cannot be null!", name);
        }

        internal static string GetEmptyStringMessage(string name)
        {
            return String.Format("The {0} cannot be an empty (zero-length) String!", name);
        }

        #endregion
    }
}
