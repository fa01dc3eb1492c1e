/*
 * A named property holds a raw Value, a separately stored ParsedValue, a description, an owner and
 * a context, and can hold nested properties through its PropertiesHolder base. A context set on a
 * property is pushed down to every nested property, and each child added later takes its parent's
 * current context, so a whole tree shares one context. Assigning Value clears WasAlreadyParsed,
 * which marks any stored ParsedValue as stale. Cache only keeps a flag here, true by default.
 */
namespace LanlaTec.PropertiesManagement
{
    public class Property : PropertiesHolder, IProperty
    {
        private string _name;
        private IPropertyContext _context;
        private IPropertiesOwner _owner;
        private string _value;
        private string _parsedValue;
        private string _description;
        private bool _wasParsed;

        public override string Name 
        {
            get { return this._name; }
            set { this._name = value;  }
        }

        public override IPropertiesOwner Owner 
        {
            get { return this._owner; }
            set { this._owner = value;  }
        }

        public IPropertyContext Context
        {
            get { return this._context; }
            set
            {
                this._context = value;
                if (this.Properties != null)
                {
                    // Each nested entry is cast to Property, and its own setter recurses in turn,
                    // so the new context reaches every level of the subtree.
                    foreach (Property prop in this.Properties.Values)
                    {
                        prop.Context = value;
                    }
                }
            }
        }

        public string ParsedValue 
        {
            get { return this._parsedValue; }
            set { this._parsedValue =  value;  }
        }

        public string Value
        {
            get { return this._value; }
            set
            {
                this._value = value;
                // A new raw value invalidates the earlier parse, so the next parse must recompute
                // ParsedValue instead of reusing it.
                this.WasAlreadyParsed = false;
            }
        }

        public string Description
        {
            get
            {
                return this._description;
            }
            set
            {
                this._description = value;
            }
        }

        private bool _cacheParsedValue = true;

        public bool Cache
        {
            get { return this._cacheParsedValue; }
            set
            {
                this._cacheParsedValue = value;
            }
        }

        //We need this to not parse it twice, if it was already parsed...
        public bool WasAlreadyParsed
        {
            get { return this._wasParsed;  }
            set { this._wasParsed = value;  }
        }

        public override string ToString()
        {
            // With Name "port" and Value "80" this gives "port:80"; the parsed value is not shown.
            return string.Format("{0}:{1}", this.Name, this.Value);
        }

        public override void AddProperty(Property property, bool replace)
        {
            base.AddProperty(property, replace);
            // The child gets the context after the base add, and through its Context setter so do
            // all of its own descendants.
            property.Context = this.Context;
        }
    }
}
