using System;
using LanlaTec.Common.Tests.Collections;
using NUnit.Framework;
using NUnit.Framework.Constraints;

namespace LanlaTec.Common.Tests.Tests
{
  public class AreSameAssertTests:BaseComparisonAssertTests
  {
    [Test]
    public void Assert()
    {
      var test=new AreSameAssert<object>();
      Object obj1=new object();
      Object obj2=new object();

      // Null Expected Value
      NUnit.Framework.Assert.Throws<NullReferenceException>(() => test.Assert(), GetExpectedValueNullReferenceExceptionMessage());
      test.ExpectedValue=()=>obj1;

      // Null Actual Value
      NUnit.Framework.Assert.Throws<NullReferenceException>(() => test.Assert(), GetActualValueNullReferenceExceptionMessage());
      test.ActualValue=()=>null;

      // Assertion does fail (with no Message)
      ExceptionAssert.AssertAreSameAssertionException(obj1, null, () => test.Assert());

      // Assert assertion did fail (with Message)
      test.Message="Message 1";
      ExceptionAssert.AssertAreSameAssertionException(obj1, null, "Message 1", () => test.Assert());

      // Assertion does fail (with different Message)
      test.Message="Message 2";
      test.ActualValue=()=>obj2;
      ExceptionAssert.AssertAreSameAssertionException(obj1, obj2, "Message 2", () => test.Assert());

      // Valid case, do not throw
      test.ActualValue=()=>obj1;
      test.Assert();
      test.ExpectedValue=()=>null;
      test.ActualValue=()=>null;
    }
  }
}
