using System;

namespace LanlaTec.Common.Validation
{
    /// <summary>
    /// Interface for Validation Message Object. A Validation Message, is a message description
    /// that will be shown to the user, if a validation problem occurs.
    /// </summary>
    public interface IValidationMessage
    {
        /// <summary>
        /// Gets type of validation message, e.g. error or warning
        /// </summary>
        /// <returns>Return value from ValidationMessageType enum</returns>
        ValidationMessageType GetValidationMessageType();


        /// <summary>
        /// Gets the text of the message, e.g. "Date format dd-mm-yyyy". 
        /// </summary>
        /// <returns>A validation message detailing e.g. why validation failed</returns>
        string GetValidationMessageText();
    }
}
