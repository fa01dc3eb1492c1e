/*
 * A parse message built with OperationMessageType.Error by its only constructor, carrying a
 * ClapParseErrorType that callers can change afterwards.
 */
using Patterns.Core.Operations;

namespace Clap.Core.ObjectModel {
    public class ClapParseMessage : OperationMessage {
        /// <summary>
        /// Gets or sets the error type.
        /// </summary>
        public ClapParseErrorType ErrorType {
            get;
            set;
        }

        public ClapParseMessage(string text, ClapParseErrorType errorType) : base(text, OperationMessageType.Error) {
            ErrorType = errorType;
        }
    }
}
