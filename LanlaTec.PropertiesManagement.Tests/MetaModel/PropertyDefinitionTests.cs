/*
 * Checks how PropertyDefinition.Validate reports its Name and Description fields as one reused
 * instance moves through null, empty and filled values. Each step reassigns one property and
 * validates again, so the expected messages depend on every earlier assignment. The Name message
 * is always expected ahead of the Description message.
 */
using NUnit.Framework;

using LanlaTec.Common.Validation;
using LanlaTec.Common.Tests.Validation;
using LanlaTec.Common.Tests;
using LanlaTec.PropertiesManagement.MetaModel;

namespace LanlaTec.PropertiesManagement.Tests.MetaModel
{
	/// <summary>
	/// Summary description for PropertyDefinitionTests.
	/// </summary>
	[TestFixture()]
	public class PropertyDefinitionTests
	{
		[Test]
		public void Validate()
		{
			// A fresh instance leaves both fields null and Value unset, which gives two null
			// errors.
			PropertyDefinition subject = new PropertyDefinition();

			ValidationResult result = subject.Validate();
			ValidationResultTests.AssertValidationResult(result, subject, 2, 0);
			ValidationMessageTests.AssertContent(TestsHelper.GetNullMessage("Name"), ValidationMessageType.Error, result.GetMessages()[0]);
			ValidationMessageTests.AssertContent(TestsHelper.GetNullMessage("Description"), ValidationMessageType.Error, result.GetMessages()[1]);

			// An empty string gets its own empty message, separate from the null one, while
			// Description is still null.
			subject.Name = "";
			result = subject.Validate();
			ValidationResultTests.AssertValidationResult(result, subject, 2, 0);
			ValidationMessageTests.AssertContent(TestsHelper.GetEmptyMessage("Name"), ValidationMessageType.Error, result.GetMessages()[0]);
			ValidationMessageTests.AssertContent(TestsHelper.GetNullMessage("Description"), ValidationMessageType.Error, result.GetMessages()[1]);

			subject.Description = "";
			result = subject.Validate();
			ValidationResultTests.AssertValidationResult(result, subject, 2, 0);
			ValidationMessageTests.AssertContent(TestsHelper.GetEmptyMessage("Name"), ValidationMessageType.Error, result.GetMessages()[0]);
			ValidationMessageTests.AssertContent(TestsHelper.GetEmptyMessage("Description"), ValidationMessageType.Error, result.GetMessages()[1]);

			// Once Name is filled only the Description error remains, so it moves to index zero.
			subject.Name = "Name";
			result = subject.Validate();
			ValidationResultTests.AssertValidationResult(result, subject, 1, 0);
			ValidationMessageTests.AssertContent(TestsHelper.GetEmptyMessage("Description"), ValidationMessageType.Error, result.GetMessages()[0]);

			// With both fields filled there are no messages, which also shows that a null Value
			// raises none.
			subject.Description = "Description";
			result = subject.Validate();
			ValidationResultTests.AssertValidationResult(result, subject, 0, 0);

			// Setting a field back to null brings back the null message, not the earlier empty
			// one.
			subject.Name = null;
			result = subject.Validate();
			ValidationResultTests.AssertValidationResult(result, subject, 1, 0);
			ValidationMessageTests.AssertContent(TestsHelper.GetNullMessage("Name"), ValidationMessageType.Error, result.GetMessages()[0]);

			subject.Description = null;
			result = subject.Validate();
			ValidationResultTests.AssertValidationResult(result, subject, 2, 0);
			ValidationMessageTests.AssertContent(TestsHelper.GetNullMessage("Name"), ValidationMessageType.Error, result.GetMessages()[0]);
			ValidationMessageTests.AssertContent(TestsHelper.GetNullMessage("Description"), ValidationMessageType.Error, result.GetMessages()[1]);
		}
	}
}
