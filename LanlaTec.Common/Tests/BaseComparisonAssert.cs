using System;

namespace LanlaTec.Common.Tests
{
    /// <summary>
    /// Base class for test asserts that compare an expected T value with an actual one.
    /// </summary>
    public abstract class BaseComparisonAssert<T> : IAssert
    {

        #region "Constructors"

        protected BaseComparisonAssert()
        {
        }


        protected BaseComparisonAssert(Func<T> expectedValue, Func<T> actualValue) : this(expectedValue, actualValue, null)
        {
        }


        protected BaseComparisonAssert(Func<T> expectedValue, Func<T> actualValue, string message)
        {
            ExpectedValue = expectedValue;
            ActualValue = actualValue;
            Message = message;
        }

        #endregion



        #region Properties

        /// <summary>
        /// Gets/sets the delegate returning the expected value
        /// </summary>
        public Func<T> ExpectedValue { get; set; }

        /// <summary>
        /// Gets/sets the delegate returning the actual value
        /// </summary>
        public Func<T> ActualValue { get; set; }

        /// <summary>
        /// Gets/sets assert message
        /// </summary>
        public string Message { get; set; }

        #endregion



        #region Methods

        /// <summary>
        /// Runs Nunit assert
        /// </summary>
        public abstract void Assert();

        /// <summary>
        /// Throws a NullReferenceException if one of the delegates is missing.
        /// </summary>
        protected void ValidateDelegates()
        {
            if (ExpectedValue == null)
                throw new NullReferenceException("ExpectedValue delegate cannot be null!");

            if (ActualValue == null)
                throw new NullReferenceException("ActualValue delegate cannot be null!");
        }

        #endregion

    }
}
