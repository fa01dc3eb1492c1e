/*
 * NAnt task that creates a property context stack with the given name and registers it with the
 * shared manager, where the add-to-stack task later finds it by that name.
 */
using NAnt.Core;
using NAnt.Core.Attributes;

namespace LanlaTec.PropertiesManagement.NAnt.Tasks {
    [TaskName("createpropctxstack")]
    public class CreatePropertyContextStackTask : Task {
        #region Properties
        [TaskAttribute("name", Required = true)]
        [StringValidator(AllowEmpty = false)]
        public string StackName { get; set; }
        #endregion

        protected override void ExecuteTask() {
            var stack = new PropertyContextStack(StackName);
            NAntPropertyContextManager.Instance.AddStack(stack);
        }
    }
}
