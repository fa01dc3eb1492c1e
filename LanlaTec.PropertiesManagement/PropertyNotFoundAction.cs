namespace LanlaTec.PropertiesManagement
{
    /// <summary>
    /// What should be done when a property is not found in a context.
    /// </summary>
    public enum PropertyNotFoundAction
    {
        ThrowError,
        Log,
        DoNothing
    }
}
