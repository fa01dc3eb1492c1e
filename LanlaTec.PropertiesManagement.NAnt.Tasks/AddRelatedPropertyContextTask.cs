/*
 * NAnt task "addrelctx" that looks up two property contexts by name in the shared manager
 * singleton and registers the second as a related context of the first.
 */
using NAnt.Core;
using NAnt.Core.Attributes;

namespace LanlaTec.PropertiesManagement.NAnt.Tasks {
    [TaskName("addrelctx")]
    public class AddRelatedPropertyContextTask : Task {
        [TaskAttribute("ctxname", Required = true)]
        [StringValidator(AllowEmpty = false)]
        public string ContextName { get; set; }

        [TaskAttribute("relatedctxname", Required = true)]
        [StringValidator(AllowEmpty = false)]
        public string RelatedContextName { get; set; }

        protected override void ExecuteTask() {
            var ctx = NAntPropertyContextManager.Instance.GetContext(ContextName);
            var relatedCtx = NAntPropertyContextManager.Instance.GetContext(RelatedContextName);
            // The relationship is keyed by the Name of the context the manager returned, not by
            // the raw attribute string.
            ctx.AddRelationship(relatedCtx.Name, relatedCtx);
        }
    }
}
