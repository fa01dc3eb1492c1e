/*
 * Checks that ValidationMessage rejects null or empty text and that its two getters return exactly
 * the text and type given to the constructor, for each of the Info, Error and Warning types.
 */
using LanlaTec.Common.Tests.Collections;
using LanlaTec.Common.Validation;
using NUnit.Framework;

namespace LanlaTec.Common.Tests.Validation
{
  [TestFixture]
  public class ValidationMessageTests
  {
    [Test]
    public void Constructors()
    {
      ExceptionAssert.AssertNullArgumentException("text", () => new ValidationMessage(null, ValidationMessageType.Info));
      ExceptionAssert.AssertEmptyStringArgumentException("text", () => new ValidationMessage(string.Empty, ValidationMessageType.Info));

      AssertContent("This is an information", ValidationMessageType.Info);
      AssertContent("This is an error", ValidationMessageType.Error);
      AssertContent("This is a warning", ValidationMessageType.Warning);
    }

    private static void AssertContent(string text, ValidationMessageType type)
    {
      var msg=new ValidationMessage(text, type);
      AssertContent(text, type, msg);
    }

    /// <summary>
    /// Public and taking an already built message, so it can verify any ValidationMessage, not only
    /// one made by the private overload.
    /// </summary>
    public static void AssertContent(string text, ValidationMessageType type, ValidationMessage msg)
    {
      Assert.AreEqual(text, msg.GetValidationMessageText(), "Assertin GetValidationMessageText() returned value");
      Assert.AreEqual(type, msg.GetValidationMessageType(), "Asserting GetValidationMessageType() returned value");
    }
  }
}
