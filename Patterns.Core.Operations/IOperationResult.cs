using System.Linq;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Patterns.Core.Operations
{
    /// <summary>
    /// Interface abstraction of typed result
    /// </summary>
    public interface IOperationResult
    {
        /// <summary>
        /// Investigate the messages to determine if on of them in an error.
        /// </summary>
        bool HasErrors { get; }

        /// <summary>
        /// Test to determine if there are messages regardless of type.
        /// </summary>
        bool HasMessages { get; }

        /// <summary>
        /// Test to determine if there are inner operations results.
        /// </summary>
        bool HasInnerResults { get; }

        /// <summary>
        /// Get the typed result.
        /// </summary>
        object Result { get; set; }

        /// <summary>
        /// Get the list of messages.
        /// </summary>
        IOperationMessageCollection Messages { get; set; }

        /// <summary>
        /// Get the inner collection of operations results.
        /// This is a standard how an Operation would pass back its own results along with any inner/nested results from other operations upon which is called.
        /// </summary>
        IList<IOperationResult> InnerOperationsResults { get; set; }
    }


    /// <summary>
    /// Interface abstraction of typed result.
    /// </summary>
    public interface IOperationResult<ResultType, MessageType> : IOperationResult where MessageType : IOperationMessage
    {
        /// <summary>
        /// Get the typed result.
        /// </summary>
        ResultType Result { get; set; }

        /// <summary>
        /// Get the list of messages.
        /// </summary>
        OperationMessageCollection<MessageType> Messages { get; set; }
    }
}
