using System;
using LanlaTec.Common.Tests.Collections;
using NUnit.Framework;

namespace LanlaTec.Common.Tests.Tests
{
  [TestFixture]
  public class AreNotSameAssertTests : BaseComparisonAssertTests
  {
    [Test]
    public void Assert()
    {
      var test=new AreNotSameAssert<object>();
      Object obj1=new object();
      Object obj2=new object();

      // Null Expected Value
      NUnit.Framework.Assert.Throws<NullReferenceException>(() => test.Assert(), GetExpectedValueNullReferenceExceptionMessage());
      test.ExpectedValue=()=>obj1;

      // Null Actual Value
      NUnit.Framework.Assert.Throws<NullReferenceException>(() => test.Assert(), GetActualValueNullReferenceExceptionMessage());
      test.ActualValue=()=>obj1;

      // Assertion does fail (with no Message)
      ExceptionAssert.AssertAreNotSameAssertionException(obj1, obj1, () => test.Assert());

      // Assert assertion did fail (with Message)
      test.Message="Message 1";
      ExceptionAssert.AssertAreNotSameAssertionException(obj1, obj1, "Message 1", () => test.Assert());

      // Assertion does fail (with different Message)
      test.Message="Message 2";
      ExceptionAssert.AssertAreNotSameAssertionException(obj1, obj1, "Message 2", () => test.Assert());

      // Valid case, do not throw
      test.ActualValue=()=>null;
      test.Assert();
      test.ActualValue=()=>obj2;
      test.Assert();
    }
  }
}
