// Plays NAnt's part for the LanlaTec.PropertiesManagement NAnt plug-in: NAnt itself is not available here
// (stubs/NAnt.Core stands in for its types). It makes a project, sets each task's attributes by their
// [TaskAttribute] names as NAnt does from a build file, runs the tasks and prints what the functions return.
using System;
using System.Linq;
using LanlaTec.PropertiesManagement.NAnt.Tasks;
using NAnt.Core;
using NAnt.Core.Attributes;

namespace NAntHost
{
    public class Program
    {
        public static void Main(string[] args)
        {
            var project = new Project();
            project.Properties["Configuration"] = "Release";
            project.Properties[PropertiesManagementFunctions.CURRENT_PROPERTY_CONTEXT_PROPERTY_NAME] = "App";

            // args[0] is the properties file path; starting without an argument throws
            // IndexOutOfRangeException before any task runs.
            Run(project, new LoadPropertyContextTask(), "filepath", args[0], "mode", "Reload");
            Run(project, new AddRelatedPropertyContextTask(), "ctxname", "App", "relatedctxname", @"App\Database");
            Run(project, new CreatePropertyContextStackTask(), "name", "Build");
            Run(project, new AddPropertyContextToStackTask(), "ctxname", "App", "stackname", "Build");
            // Adds the project itself, wrapped as a context, to the Build stack after App. The
            // Configuration query further down refers to the property set on this project.
            NAntPropertyContextManager.Instance.GetStack("Build").AddContext(new NAntProjectPropertyContextWrapper(project));

            var propman = new PropertiesManagementFunctions(project, project.Properties);
            Print("has-ctx('App')", propman.HasContext("App"));
            Print("get-ctx-prop('Url')", propman.GetProperty("Url"));
            Print(@"get-ctx-prop('App', '\Database:ConnectionString')", propman.GetProperty("App", @"\Database:ConnectionString"));
            Print("get-ctx-prop('App', '>Database:ConnectionString')", propman.GetProperty("App", ">Database:ConnectionString"));
            Print("get-child-ctxs-names('App')", propman.GetChildContextsNames("App"));
            Print("get-child-ctxs-full-names('App')", propman.GetChildContextsFullNames("App"));
            Print("has-stack('Build')", propman.HasStack("Build"));
            Print("has-ctx('Build', 'App')", propman.HasContext("Build", "App"));
            Print("get-stack-prop('Build', 'Url')", propman.GetStackProperty("Build", "Url"));
            Print("get-stack-prop('Build', 'Configuration')", propman.GetStackProperty("Build", "Configuration"));

            Run(project, new ClearNAntPropertyContextManagerInstanceTask());
            Print("has-ctx('App') after clearpropctxman", propman.HasContext("App"));
        }

        /// <summary>
        /// attributes holds alternating name and value pairs. An odd count makes attributes[i + 1]
        /// throw IndexOutOfRangeException.
        /// </summary>
        private static void Run(Project project, Task task, params string[] attributes)
        {
            task.Project = project;

            for (int i = 0; i < attributes.Length; i += 2)
            {
                // Single requires exactly one property whose TaskAttribute name matches. An
                // unknown or duplicated name throws InvalidOperationException.
                var property = task.GetType().GetProperties().Single(p => p.GetCustomAttributes(typeof(TaskAttributeAttribute), true)
                    .Cast<TaskAttributeAttribute>().Any(a => a.Name == attributes[i]));

                // Enum-typed properties are parsed from the text, so "Reload" becomes that member
                // of the mode property's enum; all other properties receive the string as is.
                property.SetValue(task, property.PropertyType.IsEnum ? Enum.Parse(property.PropertyType, attributes[i + 1]) : attributes[i + 1]);
            }

            // Execute runs only after Project and every attribute have been set, in the same way
            // NAnt would configure the task from a build file.
            task.Execute();
        }

        private static void Print(string function, object value)
        {
            Console.WriteLine("propman::{0} = {1}", function, value);
        }
    }
}
