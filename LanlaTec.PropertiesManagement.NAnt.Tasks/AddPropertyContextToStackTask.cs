/*
 * NAnt task that adds an already registered context to an already registered stack. It looks up
 * the stack and the context by name in the shared NAntPropertyContextManager instance, so the
 * tasks that create the stack and load the context must run earlier in the build.
 */
using NAnt.Core;
using NAnt.Core.Attributes;

namespace LanlaTec.PropertiesManagement.NAnt.Tasks {
    [TaskName("addpropctxtostack")]
    public class AddPropertyContextToStackTask : Task {
        #region Properties
        [TaskAttribute("ctxname", Required = true)]
        [StringValidator(AllowEmpty = false)]
        public string ContextName { get; set; }

        [TaskAttribute("stackname", Required = true)]
        [StringValidator(AllowEmpty = false)]
        public string StackName { get; set; }
        #endregion

        protected override void ExecuteTask() {
            // The guard avoids building the formatted message when debug logging is off.
            if(NAntPropertyContextManager.Logger.IsDebugEnabled)
                NAntPropertyContextManager.Logger.DebugFormat("Adding the \"{0}\" context to the \"{1}\" stack...",
                                            ContextName, StackName);

            var stack = NAntPropertyContextManager.Instance.GetStack(StackName);
            var ctx = NAntPropertyContextManager.Instance.GetContext(ContextName);
            stack.AddContext(ctx);
        }
    }
}
