using System;

namespace LanlaTec.Common.Tests
{
    /// <summary>
    /// Test assert class for determining if two T objects are the same instance, using Nunit.Framework.Assert.AreSame()
    /// </summary>
    public class AreSameAssert<T> : BaseComparisonAssert<T>
    {

        #region Methods

        /// <summary>
        /// Runs Nunit assert
        /// </summary>
        public override void Assert()
        {
            ValidateDelegates();

            if (String.IsNullOrEmpty(Message))
                NUnit.Framework.Assert.AreSame(ExpectedValue(), ActualValue());
            else
                NUnit.Framework.Assert.AreSame(ExpectedValue(), ActualValue(), Message);
        }

        #endregion

    }
}
