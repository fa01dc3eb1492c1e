using System;

namespace LanlaTec.Common.Tests
{
    /// <summary>
    /// Test assert class for determining if two T objects are same, using Nunit.Framework.Assert.AreEqual()
    /// </summary>
    public class AreEqualsAssert<T> : BaseComparisonAssert<T>
    {

        #region "Constructors"

        public AreEqualsAssert(Func<T> expectedValue, Func<T> actualValue) : base(expectedValue, actualValue)
        {
        }


        public AreEqualsAssert(Func<T> expectedValue, Func<T> actualValue, string message) : base(expectedValue, actualValue, message)
        {
        }

        #endregion
	


        #region Methods

        /// <summary>
        /// Runs Nunit assert
        /// </summary>
        public override void Assert()
        {
            if (String.IsNullOrEmpty(Message))
                NUnit.Framework.Assert.AreEqual(ExpectedValue(), ActualValue());
            else
                NUnit.Framework.Assert.AreEqual(ExpectedValue(), ActualValue(), Message);
        }

        #endregion

    }
}
