/*
 * Tests StringHelper.IsNullOrEmptyOrInvalid, where a null or empty pattern raises an argument
 * exception naming regex, and null, empty or non-matching input returns true.
 */
using LanlaTec.Common.Text;
using LanlaTec.Common.Tests.Collections;
using NUnit.Framework;

namespace LanlaTec.Common.Tests.Text
{
  [TestFixture]
  public class StringHelperTests
  {
    [Test]
    public void IsNullOrEmptyOrInvalid()
    {
      ExceptionAssert.AssertNullArgumentException("regex", () => Assert.IsTrue(StringHelper.IsNullOrEmptyOrInvalid(null, null)));
      ExceptionAssert.AssertEmptyStringArgumentException("regex", () => Assert.IsTrue(StringHelper.IsNullOrEmptyOrInvalid(null, string.Empty)));

      Assert.IsTrue(StringHelper.IsNullOrEmptyOrInvalid(null, "\\d"));
      Assert.IsTrue(StringHelper.IsNullOrEmptyOrInvalid(string.Empty, "\\d"));
      // "a" does not match the digit pattern, so it counts as invalid; "1" matches, giving false.
      Assert.IsTrue(StringHelper.IsNullOrEmptyOrInvalid("a", "\\d"));
      Assert.IsFalse(StringHelper.IsNullOrEmptyOrInvalid("1", "\\d"));
    }
  }
}
