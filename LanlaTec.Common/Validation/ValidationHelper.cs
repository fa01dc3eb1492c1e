using System.Text.RegularExpressions;
using LanlaTec.Common.Exceptions;
using log4net;

namespace LanlaTec.Common.Validation
{
    /// <summary>
    /// Validation helper methods
    /// </summary>
    public static class ValidationHelper
    {

        #region Methods

        /// <summary>
        /// Adds an error message to the result if the value is null, empty or, when regex is supplied, does not match it.
        /// </summary>
        public static void ValidateStringProperty(ValidationResult result, string propertyName, string value, string regex)
        {
            string errorMessage = null;

            if (value == null)
                errorMessage = ExceptionsHelper.GetNullStringMessage(propertyName);
            else if (value.Length == 0)
                errorMessage = ExceptionsHelper.GetEmptyStringMessage(propertyName);
            else if (!string.IsNullOrEmpty(regex) && !Regex.IsMatch(value, regex))
                errorMessage = InvalidStringException.GetMessage(propertyName, value, regex);

            if (errorMessage != null)
                result.AddMessage(new ValidationMessage(errorMessage, ValidationMessageType.Error));
        }

        /// <summary>
        /// Logs the messages of the result and of its child results, each under its owner's validation id.
        /// </summary>
        /// <returns>True if any of the messages is an error.</returns>
        public static bool LogValidationMessages(ILog logger, ValidationResult result, string logStackName)
        {
            bool hasErrors = false;

            using (ThreadContext.Stacks[logStackName].Push(result.GetOwnerValidationId()))
            {
                if (result.HasMessages())
                {
                    foreach (var msg in result.GetMessages())
                    {
                        switch (msg.GetValidationMessageType())
                        {
                            case ValidationMessageType.Error:
                                hasErrors = true;
                                logger.Error(msg.GetValidationMessageText());
                                break;

                            case ValidationMessageType.Warning:
                                logger.Warn(msg.GetValidationMessageText());
                                break;

                            default:
                                logger.Info(msg.GetValidationMessageText());
                                break;
                        }
                    }
                }

                if (result.HasChildResults())
                {
                    foreach (var childResult in result.GetChildResults())
                    {
                        hasErrors |= LogValidationMessages(logger, childResult, logStackName);
                    }
                }
            }

            return hasErrors;
        }

        #endregion
    }
}
