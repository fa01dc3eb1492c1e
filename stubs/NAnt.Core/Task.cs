// Stand-in for NAnt's NAnt.Core.Task: NAnt itself is not available here. Only what the tasks of
// LanlaTec.PropertiesManagement.NAnt.Tasks use, and the call through which a host runs a task.
namespace NAnt.Core
{
    public abstract class Task
    {
        /// <summary>
        /// Gets or sets the project the task runs in; the host sets it.
        /// </summary>
        public Project Project { get; set; }

        /// <summary>
        /// Runs the task: the host calls it once it has set the task's attributes.
        /// </summary>
        public void Execute()
        {
            ExecuteTask();
        }

        protected abstract void ExecuteTask();
    }
}
