/*
 * Builds a Moq IValidatable stub whose GetValidationId returns the supplied id, and returns the
 * mocked object rather than its Mock wrapper.
 */
using System;
using LanlaTec.Common.Validation;
using Moq;

namespace LanlaTec.Common.Tests.Validation
{
  public static class TestsHelper
  {
    public static IValidatable CreateValidatableMock(string validationId)
    {
      var validatableMock=new Mock<IValidatable>();
      validatableMock.Setup(x => x.GetValidationId()).Returns(validationId);
      return validatableMock.Object;
    }
  }
}
