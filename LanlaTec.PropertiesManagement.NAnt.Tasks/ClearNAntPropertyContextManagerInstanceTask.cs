/*
 * NAnt task that calls Clear on the shared manager instance that the other tasks here use to
 * register stacks and contexts.
 */
using NAnt.Core;
using NAnt.Core.Attributes;

namespace LanlaTec.PropertiesManagement.NAnt.Tasks {
    [TaskName("clearpropctxman")]
    public class ClearNAntPropertyContextManagerInstanceTask : Task {
        protected override void ExecuteTask() {
            NAntPropertyContextManager.Instance.Clear();
        }
    }
}
