using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Patterns.Core.Operations
{
    /// <summary>
    /// This class contains all messages, results, and inner-results from an Operationsregardles of success/failure/warnings.
    /// Use this base object as a return type for ALL operations to ensure the caller has a known interface definition to work with.
    /// </summary>
    public class OperationResult<ResultType, MessageType> : IOperationResult<ResultType, MessageType> where MessageType : IOperationMessage
    {
        /// <summary>
        /// Concrete implementation of typed errors collection.
        /// </summary>
        public IOperationMessageCollection Errors
        {
            get
            {
                OperationMessageCollection<IOperationMessage> errors = new OperationMessageCollection<IOperationMessage>();
                GetMessagesByType(this, OperationMessageType.Error, errors);

                return errors.Count <= 0 ? null : errors;
            }
        }

		/// <summary>
		/// Returns true or false based upon if messages exist in any/all of the InnerOperationsResults.
		/// </summary>
		public bool HasInnerResults
		{
			get { return InnerOperationsResults != null && InnerOperationsResults.Count > 0; }
		}

		/// <summary>
		/// Returns true or false based upon if messages exist in the Messages structure.
		/// Convenience method used like: if(operation.Messages){...)
		/// </summary>
		public bool HasMessages
		{
			get { return Messages != null && Messages.Count > 0; }
		}

		/// <summary>
		/// Recursivite method to get all messages of type regardless of inner/nested results.
		/// </summary>
		private void GetMessagesByType(IOperationResult operation, OperationMessageType msgType, IOperationMessageCollection errors)
		{
			if (operation.HasMessages)
			{
				foreach (IOperationMessage msg in operation.Messages)
				{
					if (msg.MessageType == msgType)
					{
						errors.Add(msg);
					}
				}
			}

			if (operation.HasInnerResults)
			{
                foreach (IOperationResult innerOp in operation.InnerOperationsResults)
				{
					GetMessagesByType(innerOp, msgType, errors);
				}
			}
		}

		#region IOperationResult<ResultType, MessageType> Members

		/// <summary>
		/// Typed results property
		/// </summary>
		public ResultType Result { get; set; }

		/// <summary>
		/// Convenience property that is common to ALL operation types to avoid implicit casts and various issues when referring to operations as objects or
		/// as IOperationResult. This allows for fewer casts are implicit tests like: if(myresult is OperationResult...)
		/// </summary>
		public OperationMessageCollection<MessageType> Messages { get; set; }

		/// <summary>
		/// Convenience property that is common to ALL operation types to avoid implicit casts and various issues when referring to operations as objects or
		/// as IOperationResult. This allows for fewer casts are implicit tests like: if(myresult is OperationResult...)
		/// </summary>
		public System.Collections.Generic.IList<IOperationResult> InnerOperationsResults { get; set; }

		/// <summary>
		/// Investigate the messages and determine if there are any error message.
		/// Will also test inner operations messages for errors.
		/// </summary>
		public bool HasErrors
		{
			get
			{
				bool hasErrors = Messages != null && (from MessageType msg in Messages
													   where msg.MessageType == OperationMessageType.Error
													   select msg).Count() > 0;

				if (!hasErrors)
				{
					if (InnerOperationsResults != null && InnerOperationsResults.Count > 0)
					{
						for (int i = 0; i < InnerOperationsResults.Count; i++)
						{
							if (!hasErrors)
							{
								hasErrors = InnerOperationsResults[i].HasErrors;
							}
						}
					}
				}

				return hasErrors;
			}
		}

		#endregion

		#region IOperationResult Members

		/// <summary>
		/// Interface implementation of the typed results
		/// Consumers of calling operations as abstract should take this into account exercise their own conversion.
		/// </summary>
		object IOperationResult.Result
		{
			get { return Result; }
			set { Result = (ResultType)value; }
		}

		/// <summary>
		/// Interface implementation to syncronize the typed messages collection to the abstract interface requirements.
		/// </summary>
		IOperationMessageCollection IOperationResult.Messages
		{
			get { return Messages; }
			set { Messages = (OperationMessageCollection<MessageType>)value; }
		}

		#endregion
	}
}
