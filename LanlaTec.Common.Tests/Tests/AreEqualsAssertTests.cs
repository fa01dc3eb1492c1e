/*
 * Declares an NUnit fixture class that the test runner discovers through its TestFixture
 * attribute.
 */
using LanlaTec.Common.Tests.Collections;
using LanlaTec.Common.Validation;
using NUnit.Framework;
using NUnit.Framework.Constraints;

namespace LanlaTec.Common.Tests.Tests
{
  [TestFixture]
  public class AreEqualsAssertTests
  {
  }
}
