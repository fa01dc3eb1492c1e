using NAnt.Core;
using NAnt.Core.Attributes;

namespace LanlaTec.PropertiesManagement.NAnt.Tasks {
    [TaskName("addrelctx")]
    public class AddRelatedPropertyContextTask : Task {
        [TaskAttribute("filepath", Required = true)]
        [StringValidator(AllowEmpty = false)]
        public string ContextName { get; set; }

        [TaskAttribute("filepath", Required = true)]
        [StringValidator(AllowEmpty = false)]
        public string RelatedContextName { get; set; }

        protected override void ExecuteTask() {
            
        }
    }
}
