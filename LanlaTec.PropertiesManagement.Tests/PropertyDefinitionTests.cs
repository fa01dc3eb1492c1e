/*
 * Checks that PropertyDefinition.Convert builds a Property carrying the definition's Name, Value
 * and Description. One instance is changed a field at a time and converted again after each
 * change, so every assertion also covers the fields set in earlier steps. Fields that were never
 * assigned are expected to come through as null.
 */
using System;

using NUnit.Framework;

using LanlaTec.Common.Validation;
using LanlaTec.Common.Tests.Validation;
using LanlaTec.Common.Tests;
using LanlaTec.PropertiesManagement.MetaModel;

namespace LanlaTec.PropertiesManagement.Tests
{
	/// <summary>
	/// Summary description for PropertyDefinitionTests.
	/// </summary>
	[TestFixture()]
	public class PropertyDefinitionTests
	{
		[Test]
		public void Convert()
		{
			PropertyDefinition subject = new PropertyDefinition();

			// The shared logger from PropertyContextManager is passed on every call, and the test
			// asserts nothing about what it logs.
			log4net.ILog logger = PropertyContextManager.Logger;
			// Even with every field null, Convert is expected to return an object rather than
			// null.
			Property convertedSubject = subject.Convert(logger);
			Assert.IsNotNull(convertedSubject);
			Assert.IsNull(convertedSubject.Name);
			Assert.IsNull(convertedSubject.Value);
			Assert.IsNull(convertedSubject.Description);

			subject.Name = "Name";
			convertedSubject = subject.Convert(logger);
			Assert.IsNotNull(convertedSubject);
			Assert.AreEqual("Name", convertedSubject.Name);
			Assert.IsNull(convertedSubject.Value);
			Assert.IsNull(convertedSubject.Description);

			// Reassigning and converting again checks that each call reads the current value
			// instead of reusing an earlier result.
			subject.Name = "Name2";
			convertedSubject = subject.Convert(logger);
			Assert.IsNotNull(convertedSubject);
			Assert.AreEqual("Name2", convertedSubject.Name);
			Assert.IsNull(convertedSubject.Value);
			Assert.IsNull(convertedSubject.Description);

			subject.Value = "Value";
			convertedSubject = subject.Convert(logger);
			Assert.IsNotNull(convertedSubject);
			Assert.AreEqual("Name2", convertedSubject.Name);
			Assert.AreEqual("Value", convertedSubject.Value);
			Assert.IsNull(convertedSubject.Description);

			subject.Value = "Value2";
			convertedSubject = subject.Convert(logger);
			Assert.IsNotNull(convertedSubject);
			Assert.AreEqual("Name2", convertedSubject.Name);
			Assert.AreEqual("Value2", convertedSubject.Value);
			Assert.IsNull(convertedSubject.Description);

			subject.Description = "Description";
			convertedSubject = subject.Convert(logger);
			Assert.IsNotNull(convertedSubject);
			Assert.AreEqual("Name2", convertedSubject.Name);
			Assert.AreEqual("Value2", convertedSubject.Value);
			Assert.AreEqual("Description", convertedSubject.Description);

			// Description is checked last, when Name and Value already hold their second values.
			subject.Description = "Description2";
			convertedSubject = subject.Convert(logger);
			Assert.IsNotNull(convertedSubject);
			Assert.AreEqual("Name2", convertedSubject.Name);
			Assert.AreEqual("Value2", convertedSubject.Value);
			Assert.AreEqual("Description2", convertedSubject.Description);
		}
	}
}
