using System;

namespace LanlaTec.Common.Exceptions
{
    /// <summary>
    /// Enums to indicate whether or not an invalidString exception should be thrown if the supplied string contains 
    /// invalid characters, i.e. not in supplied string
    /// </summary>
    public enum InvalidStringExceptionValuesBehavior { Inclusive, Exclusive }

    /// <summary>
    /// An exception to be thrown if a string does not match the regex it must match.
    /// </summary>
    public class InvalidStringException : Exception
    {

        #region Constructors

        public InvalidStringException(string name, string value, string regex)
            : base(GetMessage(name, value, regex))
        {
        }

        #endregion


        #region Methods

        public static string GetMessage(string name, string value, string regex)
        {
            return String.Format("The {0} \"{1}\" does not match the regex \"{2}\"!", name, value, regex);
        }

        #endregion
    }
}
