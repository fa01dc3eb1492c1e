/*
 * Holds a validation message's text and type, both fixed at construction and exposed through
 * IValidationMessage's getters. ValidationHelper.LogValidationMessages uses the type to choose
 * Error, Warn or Info logging.
 */
using System;
using LanlaTec.Common.Exceptions;

namespace LanlaTec.Common.Validation
{
    /// <summary>
    /// A validation message: its text and its type.
    /// </summary>
    public class ValidationMessage : IValidationMessage
    {
        private readonly string _text;
        private readonly ValidationMessageType _type;

        #region Constructors

        public ValidationMessage(string text, ValidationMessageType type)
        {
            // Null text gives an ArgumentNullException and empty text gives an
            // EmptyStringArgumentException, both named "text".
            if (string.IsNullOrEmpty(text))
                throw ExceptionsHelper.GetStringArgumentException("text", text);

            _text = text;
            _type = type;
        }

        #endregion


        #region IValidationMessage Members

        public ValidationMessageType GetValidationMessageType()
        {
            return _type;
        }

        public string GetValidationMessageText()
        {
            return _text;
        }

        #endregion
    }
}
