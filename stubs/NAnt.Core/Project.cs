// Stand-in for NAnt's NAnt.Core.Project: NAnt itself is not available here. It holds the project's
// properties; no build file is read.
namespace NAnt.Core
{
    public class Project
    {
        private readonly PropertyDictionary _properties = new PropertyDictionary();

        public PropertyDictionary Properties
        {
            get { return _properties; }
        }
    }
}
