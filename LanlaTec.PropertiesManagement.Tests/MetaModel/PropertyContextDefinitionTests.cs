/*
 * Checks how validating a context definition reports its own name errors and nests the results of
 * its contained definitions. A context builds one child result per filled collection, in the order
 * Properties, Overrides, ChildContexts. Each child result is named after its collection and holds
 * one result per item. The same instance is changed step by step, so each block depends on the
 * state left by the one before.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using NUnit.Framework;
using LanlaTec.PropertiesManagement;
using LanlaTec.PropertiesManagement.MetaModel;
using LanlaTec.Common.Tests.Validation;
using LanlaTec.Common.Validation;

namespace LanlaTec.PropertiesManagement.Tests.MetaModel
{
    [TestFixture]
    public class PropertyContextDefinitionTests
    {
        [Test]
        public void Validate()
        {
            PropertyContextDefinition pcd = new PropertyContextDefinition();
            var vr = pcd.Validate();
            // The two counts are the owner's own messages and its child results; a bare context
            // only lacks a name, so there is one error and no children.
            ValidationResultTests.AssertValidationResult(vr, pcd, 1, 0);
            ValidationMessageTests.AssertContent(TestsHelper.GetNullMessage("Name"),
                ValidationMessageType.Error,
                (ValidationMessage)vr.GetMessages()[0]);

            // An empty name is reported with a message distinct from the null one, still as a
            // single error.
            pcd.Name = "";
            vr = pcd.Validate();
            ValidationResultTests.AssertValidationResult(vr, pcd, 1, 0);
            ValidationMessageTests.AssertContent(TestsHelper.GetEmptyMessage("Name"),
                ValidationMessageType.Error,
                (ValidationMessage)vr.GetMessages()[0]);

            pcd.Name = "CtxName";
            vr = pcd.Validate();
            ValidationResultTests.AssertValidationResult(vr, pcd, 0, 0);

            // A default property definition yields two errors, which appear under a "Properties"
            // wrapper result rather than directly under the context, while the named context
            // itself now has no messages of its own.
            PropertyDefinition pd = new PropertyDefinition();
            pcd.Properties = new List<PropertyDefinition>();
            pcd.Properties.Add(pd);
            vr = pcd.Validate();
            ValidationResultTests.AssertValidationResult(vr, pcd, 0, 1);
            ValidationResultTests.AssertValidationResult(vr.GetChildResults()[0], "Properties", 0, 1);
            ValidationResultTests.AssertValidationResult(vr.GetChildResults()[0].GetChildResults()[0], pd, 2, 0);

            PropertyOverrideDefinition pod = new PropertyOverrideDefinition();
            pcd.Overrides = new List<PropertyOverrideDefinition>();
            pcd.Overrides.Add(pod);
            vr = pcd.Validate();
            // Adding an override adds a second wrapper after "Properties", and a default override
            // contributes two errors of its own.
            ValidationResultTests.AssertValidationResult(vr, pcd, 0, 2);
            ValidationResultTests.AssertValidationResult(vr.GetChildResults()[0], "Properties", 0, 1);
            ValidationResultTests.AssertValidationResult(vr.GetChildResults()[0].GetChildResults()[0], pd, 2, 0);
            ValidationResultTests.AssertValidationResult(vr.GetChildResults()[1], "Overrides", 0, 1);
            ValidationResultTests.AssertValidationResult(vr.GetChildResults()[1].GetChildResults()[0], pod, 2, 0);

            PropertyContextDefinition pcd2 = new PropertyContextDefinition();
            pcd.ChildContexts = new List<PropertyContextDefinition>();
            pcd.ChildContexts.Add(pcd2);
            vr = pcd.Validate();
            // The nested context in the third wrapper reports only its missing name, just as the
            // parent did at the start.
            ValidationResultTests.AssertValidationResult(vr, pcd, 0, 3);
            ValidationResultTests.AssertValidationResult(vr.GetChildResults()[0], "Properties", 0, 1);
            ValidationResultTests.AssertValidationResult(vr.GetChildResults()[0].GetChildResults()[0], pd, 2, 0);
            ValidationResultTests.AssertValidationResult(vr.GetChildResults()[1], "Overrides", 0, 1);
            ValidationResultTests.AssertValidationResult(vr.GetChildResults()[1].GetChildResults()[0], pod, 2, 0);
            ValidationResultTests.AssertValidationResult(vr.GetChildResults()[2], "ChildContexts", 0, 1);
            ValidationResultTests.AssertValidationResult(vr.GetChildResults()[2].GetChildResults()[0], pcd2, 1, 0);
        }
    }
}
