// Stand-in for NAnt's NAnt.Core.FunctionSetBase: NAnt itself is not available here. A function set
// reads the project it was created for.
namespace NAnt.Core
{
    public abstract class FunctionSetBase
    {
        protected FunctionSetBase(Project project, PropertyDictionary properties)
        {
            Project = project;
        }

        public Project Project { get; private set; }
    }
}
