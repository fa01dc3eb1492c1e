using System;
using System.Text.RegularExpressions;
using LanlaTec.Common.Exceptions;

namespace LanlaTec.Common.Text
{
    /// <summary>
    /// String helper methods
    /// </summary>
    public static class StringHelper
    {

        #region Methods

        /// <summary>
        /// Determines whether the value is null, empty or does not match the regex.
        /// </summary>
        public static bool IsNullOrEmptyOrInvalid(string value, string regex)
        {
            if (string.IsNullOrEmpty(regex))
                throw ExceptionsHelper.GetStringArgumentException("regex", regex);

            return string.IsNullOrEmpty(value) || !Regex.IsMatch(value, regex);
        }

        #endregion
    }
}
