/*
 * Supplies the fixed messages expected when an ExpectedValue or ActualValue delegate is null, so
 * tests can compare thrown messages against them.
 */
using NUnit.Framework;

namespace LanlaTec.Common.Tests.Tests
{
  public class BaseComparisonAssertTests
  {
    public string GetExpectedValueNullReferenceExceptionMessage()
    {
      return "ExpectedValue delegate cannot be null!";
    }

    public string GetActualValueNullReferenceExceptionMessage()
    {
      return "ActualValue delegate cannot be null!";
    }
  }
}
