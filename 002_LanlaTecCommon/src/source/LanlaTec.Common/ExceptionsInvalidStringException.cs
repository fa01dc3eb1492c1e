namespace LanlaTec.Common.Exceptions
{
    /// <summary>
    /// Enums to indicate whether or not an invalidString exception should be thrown if the supplied string contains 
    /// invalid characters, i.e. not in supplied string
    /// </summary>
    public enum InvalidStringExceptionValuesBehavior { Inclusive, Exclusive }
}
