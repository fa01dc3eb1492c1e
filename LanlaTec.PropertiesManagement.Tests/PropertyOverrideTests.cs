using NUnit.Framework;

using LanlaTec.Common.Validation;
using LanlaTec.Common.Tests.Validation;
using LanlaTec.Common.Tests;

namespace LanlaTec.PropertiesManagement.Tests
{
	/// <summary>
	/// Summary description for PropertyOverrideTests.
	/// </summary>
	[TestFixture()]
	public class PropertyOverrideTests
	{
	}
}
