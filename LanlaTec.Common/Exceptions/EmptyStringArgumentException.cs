using System;

namespace LanlaTec.Common.Exceptions
{
    /// <summary>
    /// An exception to be thrown if an empty string is supplied as an argument to a method.
    /// Use when you want to explicitly check for an empty string in a method.
    /// </summary>
    public class EmptyStringArgumentException : Exception
    {

        #region Constructors

        /// <summary>
        /// Constructor for exception that accepts the name of the argument that caused the exception.
        /// </summary>
        /// <param name="argumentName">Name of argument that caused exception</param>
        public EmptyStringArgumentException(string argumentName)
            : base(GetMessage(argumentName))
        {
        }

        #endregion


        #region Methods

        public static string GetMessage(string argumentName)
        {
            if (argumentName == null)
                throw new NullReferenceException(String.Format("The \"argumentName\" supplied to the NullOrEmptyStringArgumentException constructor cannot be null!"));

            if (argumentName.Length == 0)
                throw new ArgumentException(String.Format("The \"argumentName\" supplied to the NullOrEmptyStringArgumentException cannot be an empty (zero-length) String!"));

            return String.Format("The \"{0}\" argument cannot be an empty (zero-length) String!", argumentName);
        }

        #endregion
    }
}
