namespace Patterns.Core.Operations
{
    /// <summary>
    /// This enumeration describes the defintion of an operation message.
    /// </summary>
    public enum OperationMessageType
    {
        /// <summary>
        /// This is an informational message.
        /// </summary>
        Information,
        /// <summary>
        /// This is an action warning message.
        /// </summary>
        Warning,
        /// <summary>
        /// This is an action failure message.
        /// </summary>
        Error
    }
}
