using System;
using System.Collections.Generic;

namespace LanlaTec.Common.Validation
{
    /// <summary>
    /// The result of validating an owner: its messages and the results of its children, in the order they were added.
    /// </summary>
    public class ValidationResult
    {
        private List<ValidationMessage> _messages;
        private List<ValidationResult> _childResults;

        #region Constructors

        public ValidationResult(IValidatable owner)
        {
            Owner = owner;
        }

        public ValidationResult(string ownerId)
        {
            OwnerId = ownerId;
        }

        #endregion


        #region Properties

        /// <summary>
        /// Gets the validated instance, when the result was created for one.
        /// </summary>
        public IValidatable Owner { get; private set; }

        /// <summary>
        /// Gets the owner id, when the result was created for one.
        /// </summary>
        public string OwnerId { get; private set; }

        #endregion


        #region Methods

        /// <summary>
        /// Gets the validation id of the owner, or the owner id.
        /// </summary>
        public string GetOwnerValidationId()
        {
            return Owner != null ? Owner.GetValidationId() : OwnerId;
        }

        public void AddMessage(ValidationMessage msg)
        {
            if (msg == null)
                throw new ArgumentNullException("msg");

            if (_messages == null)
                _messages = new List<ValidationMessage>();

            _messages.Add(msg);
        }

        public void AddChildResult(ValidationResult childResult)
        {
            if (childResult == null)
                throw new ArgumentNullException("childResult");

            if (_childResults == null)
                _childResults = new List<ValidationResult>();

            _childResults.Add(childResult);
        }

        public bool HasMessages()
        {
            return _messages != null && _messages.Count > 0;
        }

        /// <summary>
        /// Gets the messages, or null if there are none.
        /// </summary>
        public ValidationMessage[] GetMessages()
        {
            return HasMessages() ? _messages.ToArray() : null;
        }

        public bool HasChildResults()
        {
            return _childResults != null && _childResults.Count > 0;
        }

        /// <summary>
        /// Gets the child results, or null if there are none.
        /// </summary>
        public ValidationResult[] GetChildResults()
        {
            return HasChildResults() ? _childResults.ToArray() : null;
        }

        #endregion
    }
}
