// Stand-in for NAnt's NAnt.Core.PropertyDictionary: NAnt itself is not available here. The project's
// properties by name; a missing property reads as null. No expression is evaluated.
using System.Collections.Generic;

namespace NAnt.Core
{
    public class PropertyDictionary
    {
        private readonly Dictionary<string, string> _properties = new Dictionary<string, string>();

        public string this[string name]
        {
            get
            {
                string value;
                _properties.TryGetValue(name, out value);
                return value;
            }
            set { _properties[name] = value; }
        }

        public bool Contains(string name)
        {
            return _properties.ContainsKey(name);
        }
    }
}
