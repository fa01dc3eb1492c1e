using System;

namespace LanlaTec.Common.Tests
{
    /// <summary>
    /// Test assert class for determining if two T objects are not the same instance, using Nunit.Framework.Assert.AreNotSame()
    /// </summary>
    public class AreNotSameAssert<T> : BaseComparisonAssert<T>
    {

        #region Methods

        /// <summary>
        /// Runs Nunit assert
        /// </summary>
        public override void Assert()
        {
            ValidateDelegates();

            if (String.IsNullOrEmpty(Message))
                NUnit.Framework.Assert.AreNotSame(ExpectedValue(), ActualValue());
            else
                NUnit.Framework.Assert.AreNotSame(ExpectedValue(), ActualValue(), Message);
        }

        #endregion

    }
}
