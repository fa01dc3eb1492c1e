/*
 * Specializes the generic OperationResult so that a parse yields an ArgumentCollection payload
 * with ClapParseMessage entries.
 */
namespace Clap.Core.ObjectModel
{
    public class ArgumentParseResult : Patterns.Core.Operations.OperationResult<ArgumentCollection, ClapParseMessage>
    {
        #region Constructors

        public ArgumentParseResult()
            : base()
        {
        }

        #endregion
    }
}
