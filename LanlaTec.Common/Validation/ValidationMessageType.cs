namespace LanlaTec.Common.Validation
{
    /// <summary>
    /// Type of a validation message
    /// </summary>
    public enum ValidationMessageType
    {
        Info = 0,
        Warning = 1,
        Error = 2
    }
}
