/*
 * Declares an NUnit fixture class that the runner discovers through TestFixture.
 */
using LanlaTec.Common.Tests.Collections;
using NUnit.Framework;

namespace LanlaTec.Common.Tests.Tests
{
  [TestFixture]
  public class AssertManagerTests
  {
  }
}
