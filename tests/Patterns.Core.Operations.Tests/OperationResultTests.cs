/*
 * Checks that an outer result's HasErrors and Errors take the Error messages of its inner results,
 * even when the inner result uses a different message type.
 */
using System.Collections.Generic;
using NUnit.Framework;

namespace Patterns.Core.Operations.Tests
{
    [TestFixture]
    public class OperationResultTests
    {
        /// <summary>
        /// Exists only so that the outer result's message type differs from the inner one's.
        /// </summary>
        private class DetailedMessage : OperationMessage
        {
            public DetailedMessage(string text, OperationMessageType messageType)
                : base(text, messageType)
            {
            }
        }

        [Test]
        public void ErrorsAndHasErrorsTakeTheInnerResultsOfAnyMessageType()
        {
            var inner = new OperationResult<object, OperationMessage>();
            var outer = new OperationResult<object, DetailedMessage>();
            outer.InnerOperationsResults = new List<IOperationResult> { inner };

            // Results without any message have no errors.
            Assert.IsFalse(outer.HasErrors);
            // Errors is null, not an empty list, when there is nothing to report.
            Assert.IsNull(outer.Errors);

            // The messages are set after the inner result is attached and the outer result still
            // sees them. Only the Error message is counted.
            inner.Messages = new OperationMessageCollection<OperationMessage>
            {
                new OperationMessage("Note", OperationMessageType.Information),
                new OperationMessage("Failed", OperationMessageType.Error)
            };

            Assert.IsTrue(outer.HasErrors);
            Assert.AreEqual(1, outer.Errors.Count);
            Assert.AreEqual("Failed", outer.Errors[0].Text);
        }
    }
}
