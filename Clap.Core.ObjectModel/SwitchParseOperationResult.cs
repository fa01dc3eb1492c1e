/*
 * Specializes OperationResult with a parsed Switch value and ClapParseMessage messages.
 */
using Patterns.Core.Operations;

namespace Clap.Core.ObjectModel {
    public class SwitchParseOperationResult : OperationResult<Switch, ClapParseMessage> {
    }
}
