namespace Patterns.Core.Operations
{
    /// <summary>
    /// Interface abstraction for an operation message.
    /// </summary>
    public interface IOperationMessage
    {
        /// <summary>
        /// Get the message text.
        /// </summary>
        string Text { get; }

        /// <summary>
        /// Get the message type.
        /// </summary>
        OperationMessageType MessageType { get; }
    }
}
