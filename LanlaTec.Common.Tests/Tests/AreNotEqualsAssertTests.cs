/*
 * Declares an NUnit fixture class, found by the runner through TestFixture.
 */
using LanlaTec.Common.Tests.Collections;
using LanlaTec.Common.Validation;
using NUnit.Framework;

namespace LanlaTec.Common.Tests.Tests
{
  [TestFixture]
  public class AreNotEqualsAssertTests
  {
  }
}
