// Stand-in for the attributes of NAnt's NAnt.Core.Attributes namespace: NAnt itself is not available
// here. They name the tasks, their attributes and the functions; a host reads a task attribute's name.
using System;

namespace NAnt.Core.Attributes
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class TaskNameAttribute : Attribute
    {
        public TaskNameAttribute(string name)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class TaskAttributeAttribute : Attribute
    {
        public TaskAttributeAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public bool Required { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class StringValidatorAttribute : Attribute
    {
        public bool AllowEmpty { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class FunctionSetAttribute : Attribute
    {
        public FunctionSetAttribute(string prefix, string category)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class FunctionAttribute : Attribute
    {
        public FunctionAttribute(string name)
        {
        }
    }
}
