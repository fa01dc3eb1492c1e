/*
 * Abstract type with one boolean property and one boolean method, supplied by subclasses.
 */
namespace LanlaTec.Common.Tests.Tests
{
  public abstract class AssertStackDummyClass
  {
    public abstract bool BooleanProperty
    {
      get;
    }

    public abstract bool BooleanMethod();
  }
}
