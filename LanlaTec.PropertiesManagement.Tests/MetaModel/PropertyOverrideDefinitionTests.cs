/*
 * Checks the errors and the owner identity of an override definition as ContextName and
 * PropertyName move between null, empty and set. The identity string joins the two names with a
 * colon. A null name contributes the same as an empty one, so a pair with neither name set gives
 * ":". Errors are listed ContextName first, then PropertyName, with null and empty reported by
 * different messages.
 */
using System.Xml.Serialization;
using NUnit.Framework;
using LanlaTec.PropertiesManagement;
using LanlaTec.PropertiesManagement.MetaModel;
using LanlaTec.Common.Tests.Validation;
using LanlaTec.Common.Validation;

namespace LanlaTec.PropertiesManagement.Tests.MetaModel
{
    [TestFixture]
    public class PropertyOverrideDefinitionTests
    {
        [Test]
        public void Validate()
        {
            PropertyOverrideDefinition pod = new PropertyOverrideDefinition();
            var vr = pod.Validate();
            // The result keeps a reference to the validated instance itself, as AreSame shows.
            Assert.AreSame(pod, vr.Owner);
            Assert.AreEqual(":", vr.GetOwnerValidationId());
            ValidationResultTests.AssertValidationResult(vr, pod, 2, 0);
            ValidationMessageTests.AssertContent(TestsHelper.GetNullMessage("ContextName"),
                ValidationMessageType.Error,
                (ValidationMessage)vr.GetMessages()[0]);
            ValidationMessageTests.AssertContent(TestsHelper.GetNullMessage("PropertyName"),
                ValidationMessageType.Error,
                (ValidationMessage)vr.GetMessages()[1]);

            pod.ContextName = "";
            vr = pod.Validate();
            Assert.AreSame(pod, vr.Owner);
            // ContextName is empty and PropertyName still null here, yet the identity is ":" as
            // before.
            Assert.AreEqual(":", vr.GetOwnerValidationId());
            ValidationResultTests.AssertValidationResult(vr, pod, 2, 0);
            ValidationMessageTests.AssertContent(TestsHelper.GetEmptyMessage("ContextName"),
                ValidationMessageType.Error,
                (ValidationMessage)vr.GetMessages()[0]);
            ValidationMessageTests.AssertContent(TestsHelper.GetNullMessage("PropertyName"),
                ValidationMessageType.Error,
                (ValidationMessage)vr.GetMessages()[1]);

            // Once both names are empty, both messages use the empty form.
            pod.PropertyName = "";
            vr = pod.Validate();
            Assert.AreSame(pod, vr.Owner);
            Assert.AreEqual(":", vr.GetOwnerValidationId());
            ValidationResultTests.AssertValidationResult(vr, pod, 2, 0);
            ValidationMessageTests.AssertContent(TestsHelper.GetEmptyMessage("ContextName"),
                ValidationMessageType.Error,
                (ValidationMessage)vr.GetMessages()[0]);
            ValidationMessageTests.AssertContent(TestsHelper.GetEmptyMessage("PropertyName"),
                ValidationMessageType.Error,
                (ValidationMessage)vr.GetMessages()[1]);

            // With both names set the identity becomes "ContextName:PropertyName", the two values
            // in that order.
            pod.ContextName = "ContextName";
            pod.PropertyName = "PropertyName";
            vr = pod.Validate();
            ValidationResultTests.AssertValidationResult(vr, pod, 0, 0);
            Assert.AreSame(pod, vr.Owner);
            Assert.AreEqual("ContextName:PropertyName", vr.GetOwnerValidationId());

            // Setting both back to null restores the first state's messages and ":", so earlier
            // values leave no trace.
            pod.ContextName = null;
            pod.PropertyName = null;
            vr = pod.Validate();
            Assert.AreSame(pod, vr.Owner);
            Assert.AreEqual(":", vr.GetOwnerValidationId());
            ValidationResultTests.AssertValidationResult(vr, pod, 2, 0);
            ValidationMessageTests.AssertContent(TestsHelper.GetNullMessage("ContextName"),
                ValidationMessageType.Error,
                (ValidationMessage)vr.GetMessages()[0]);
            ValidationMessageTests.AssertContent(TestsHelper.GetNullMessage("PropertyName"),
                ValidationMessageType.Error,
                (ValidationMessage)vr.GetMessages()[1]);
        }
    }
}
