/*
 * Categories of parse failure: invalid switches or values, missing required items, custom
 * validation and impossible matches.
 */
namespace Clap.Core.ObjectModel
{
    public enum ClapParseErrorType
    {
        InvalidSwitch,
        InvalidSwitchValue,
        InvalidArgumentValue,
        RequiredSwitch,
        RequiredArgument,
        CustomValidationError,
        ImpossibleMatch,
        InvalidArgument
    }
}
