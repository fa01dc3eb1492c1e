using System;

namespace LanlaTec.Common.Exceptions
{
    /// <summary>
    /// An exception to be thrown if a string supplied as an argument to a method does not match the regex it must match.
    /// </summary>
    public class InvalidStringArgumentException : ArgumentException
    {

        #region Constructors

        public InvalidStringArgumentException(string argumentName, string value, string regex)
            : base(InvalidStringException.GetMessage(String.Format("\"{0}\" argument", argumentName), value, regex), argumentName)
        {
        }

        #endregion
    }
}
