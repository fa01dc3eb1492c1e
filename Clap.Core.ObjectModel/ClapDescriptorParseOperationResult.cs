/*
 * Specializes OperationResult with ClapDescriptorParseResult as its value type and
 * ClapParseMessage as its message type.
 */
using Patterns.Core.Operations;

namespace Clap.Core.ObjectModel {

    public class ClapDescriptorParseOperationResult : OperationResult<ClapDescriptorParseResult, ClapParseMessage> {
    }
}
