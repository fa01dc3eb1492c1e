namespace Patterns.Core.Operations
{
    /// <summary>
    /// Interface abstraction for a collection of operation messages.
    /// </summary>
    public interface IOperationMessageCollection : System.Collections.Generic.IList<IOperationMessage>
    {
    }
}
