/*
 * Walks one property definition through null, empty and set values for Name and Description,
 * checking that each bad field gives exactly one error, with Name's always listed before
 * Description's. It then adds nested property definitions to a Properties list. Each nested
 * definition becomes a direct child result, with no "Properties" wrapper of the kind a context
 * uses, and the parent's own messages stay unchanged. Only PropertyDefinition instances are
 * created and validated here.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using NUnit.Framework;
using LanlaTec.PropertiesManagement;
using LanlaTec.PropertiesManagement.MetaModel;
using LanlaTec.Common.Tests.Validation;
using LanlaTec.Common.Validation;
using LanlaTec.Common.Tests;

namespace LanlaTec.PropertiesManagement.Tests.MetaModel
{
    [TestFixture]
    public class PropertyGroupDefinitionTests
    {
        [Test]
        public void Validate()
        {
            PropertyDefinition pd1 = new PropertyDefinition();
            var vr = pd1.Validate();
            // A fresh definition has both fields null, giving two own messages and no child
            // results.
            ValidationResultTests.AssertValidationResult(vr, pd1, 2, 0);
            ValidationMessageTests.AssertContent(TestsHelper.GetNullMessage("Name"),
                ValidationMessageType.Error,
                (ValidationMessage)vr.GetMessages()[0]);
            ValidationMessageTests.AssertContent(TestsHelper.GetNullMessage("Description"),
                ValidationMessageType.Error,
                (ValidationMessage)vr.GetMessages()[1]);

            // Null and empty are told apart: only Name's message switches to the empty form, while
            // Description's stays the null one.
            pd1.Name = "";
            vr = pd1.Validate();
            ValidationResultTests.AssertValidationResult(vr, pd1, 2, 0);
            ValidationMessageTests.AssertContent(TestsHelper.GetEmptyMessage("Name"),
                ValidationMessageType.Error,
                (ValidationMessage)vr.GetMessages()[0]);
            ValidationMessageTests.AssertContent(TestsHelper.GetNullMessage("Description"),
                ValidationMessageType.Error,
                (ValidationMessage)vr.GetMessages()[1]);

            pd1.Description = "";
            vr = pd1.Validate();
            ValidationResultTests.AssertValidationResult(vr, pd1, 2, 0);
            ValidationMessageTests.AssertContent(TestsHelper.GetEmptyMessage("Name"),
                ValidationMessageType.Error,
                (ValidationMessage)vr.GetMessages()[0]);
            ValidationMessageTests.AssertContent(TestsHelper.GetEmptyMessage("Description"),
                ValidationMessageType.Error,
                (ValidationMessage)vr.GetMessages()[1]);

            // Once Name is set only Description's error remains, and it moves up to index 0.
            pd1.Name = "Name";
            vr = pd1.Validate();
            ValidationResultTests.AssertValidationResult(vr, pd1, 1, 0);
            ValidationMessageTests.AssertContent(TestsHelper.GetEmptyMessage("Description"),
                ValidationMessageType.Error,
                (ValidationMessage)vr.GetMessages()[0]);

            pd1.Description = "Description";
            vr = pd1.Validate();
            ValidationResultTests.AssertValidationResult(vr, pd1, 0, 0);

            // Resetting Name to null shows a valid field can become invalid again; Description,
            // still set, adds no message.
            pd1.Name = null;
            vr = pd1.Validate();
            ValidationResultTests.AssertValidationResult(vr, pd1, 1, 0);
            ValidationMessageTests.AssertContent(TestsHelper.GetNullMessage("Name"),
                ValidationMessageType.Error,
                (ValidationMessage)vr.GetMessages()[0]);

            pd1.Description = null;
            vr = pd1.Validate();
            ValidationResultTests.AssertValidationResult(vr, pd1, 2, 0);
            ValidationMessageTests.AssertContent(TestsHelper.GetNullMessage("Name"),
                ValidationMessageType.Error,
                (ValidationMessage)vr.GetMessages()[0]);
            ValidationMessageTests.AssertContent(TestsHelper.GetNullMessage("Description"),
                ValidationMessageType.Error,
                (ValidationMessage)vr.GetMessages()[1]);

            PropertyDefinition pd2 = new PropertyDefinition();
            pd1.Properties = new List<PropertyDefinition>();
            pd1.Properties.Add(pd2);
            vr = pd1.Validate();
            // Here pd1 has both fields null again, so its two own errors sit beside one child
            // result for pd2.
            ValidationResultTests.AssertValidationResult(vr, pd1, 2, 1);
            ValidationResultTests.AssertValidationResult(vr.GetChildResults()[0], pd2, 2, 0);

            PropertyDefinition pd3 = new PropertyDefinition();
            pd1.Properties.Add(pd3);
            vr = pd1.Validate();
            // Child results follow list order, pd2 then pd3, each carrying its own two errors.
            ValidationResultTests.AssertValidationResult(vr, pd1, 2, 2);
            ValidationResultTests.AssertValidationResult(vr.GetChildResults()[0], pd2, 2, 0);
            ValidationResultTests.AssertValidationResult(vr.GetChildResults()[1], pd3, 2, 0);
        }
    }
}
