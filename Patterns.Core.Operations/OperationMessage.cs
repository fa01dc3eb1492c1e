namespace Patterns.Core.Operations
{
    /// <summary>
    /// Concrete implementation of an operation message.
    /// Contains information / warning or error message as well as the message itself.
    /// Makes the message self describing for consumers to take different actions based upon message content and type.
    /// </summary>
    public class OperationMessage : IOperationMessage
    {
        /// <summary>
        /// Constrcut a message and populate the text and message type.
        /// </summary>
        public OperationMessage(string text, OperationMessageType messageType)
        {
            Text = text;
            MessageType = messageType;
        }

        /// <summary>
        /// The message itself.
        /// </summary>
        public string Text { get; private set; }

        /// <summary>
        /// The message type - informational / warning / error
        /// </summary>
        public OperationMessageType MessageType { get; private set; }
    }
}
