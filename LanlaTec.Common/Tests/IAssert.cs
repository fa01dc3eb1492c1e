namespace LanlaTec.Common.Tests
{
    /// <summary>
    /// Interface for Assert helper classes
    /// </summary>
    public interface IAssert
    {
        /// <summary>
        /// Gets/sets assert message
        /// </summary>
        string Message { get; set; }

        /// <summary>
        /// Runs Nunit assert
        /// </summary>
        void Assert();
    }
}
