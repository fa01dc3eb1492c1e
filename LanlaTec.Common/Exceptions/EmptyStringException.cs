using System;

namespace LanlaTec.Common.Exceptions
{
    /// <summary>
    /// An exception to be thrown if a string that must have a value is empty.
    /// </summary>
    public class EmptyStringException : Exception
    {

        #region Constructors

        public EmptyStringException(string name)
            : base(ExceptionsHelper.GetEmptyStringMessage(name))
        {
        }

        #endregion
    }
}
