/*
 * Drives the property-context tasks the way a build host does, by setting each task's Project and
 * calling Execute, then reads the results through the function set and the manager's Instance.
 * Contexts are loaded from files in a temporary folder, and App.xml has a companion App.xml.over
 * that changes its Server. The manager's Instance is shared static state, so SetUp runs the clear
 * task before each test to keep contexts and stacks from carrying over.
 */
using System;
using System.IO;
using NAnt.Core;
using NUnit.Framework;

namespace LanlaTec.PropertiesManagement.NAnt.Tasks.Tests
{
    [TestFixture]
    public class TasksAndFunctionsTests
    {
        /// <summary>
        /// Format string in which {0} names the context and ends its Url. The doubled braces leave
        /// a ${Server} reference in the file, which is resolved against Server when the property is
        /// read.
        /// </summary>
        private const string CONTEXT = @"<?xml version=""1.0"" encoding=""utf-8""?>
<Context Name=""{0}"" xmlns=""http://schemas.example/propertiesManagement"">
  <Properties>
    <Property Name=""Server"" Value=""localhost"" Description=""Server."" />
    <Property Name=""Url"" Value=""http://${{Server}}/{0}"" Description=""Url."" />
  </Properties>
  <ChildContexts>
    <Context Name=""Child1"" />
    <Context Name=""Child2"" />
  </ChildContexts>
</Context>";

        /// <summary>
        /// Written next to App.xml as App.xml.over. Loading App.xml picks up this Server value, as
        /// the first test checks.
        /// </summary>
        private const string OVER = @"<?xml version=""1.0"" encoding=""utf-8""?>
<Context Name=""App"" xmlns=""http://schemas.example/propertiesManagement"">
  <Properties>
    <Property Name=""Server"" Value=""build01"" Description=""Overriding server."" />
  </Properties>
</Context>";

        private string _dir;
        private Project _project;
        private PropertiesManagementFunctions _propman;

        [SetUp]
        public void SetUp()
        {
            _dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(_dir);
            File.WriteAllText(Path.Combine(_dir, "App.xml"), string.Format(CONTEXT, "App"));
            File.WriteAllText(Path.Combine(_dir, "App.xml.over"), OVER);
            File.WriteAllText(Path.Combine(_dir, "Other.xml"), string.Format(CONTEXT, "Other"));

            _project = new Project();
            _propman = new PropertiesManagementFunctions(_project, _project.Properties);
            // Empties the shared manager of whatever an earlier test left in it.
            Run(new ClearNAntPropertyContextManagerInstanceTask());
        }

        [TearDown]
        public void TearDown()
        {
            Directory.Delete(_dir, true);
        }

        private void Run(Task task)
        {
            // The task reads the project it was given, so Project must be set before Execute.
            task.Project = _project;
            task.Execute();
        }

        private void Load(string fileName, LoadPropertyContextTaskMode mode, string parentCtxName)
        {
            // A null parent loads the context at the top level, while a context name loads it as
            // that context's child.
            Run(new LoadPropertyContextTask { FilePath = Path.Combine(_dir, fileName), Mode = mode, ParentContextName = parentCtxName });
        }

        [Test]
        public void LoadPropertyContextLoadsTheFileWithItsOverFileByMode()
        {
            // LoadOnlyIfNotLoaded loads once and then keeps the same instance. Load throws on a
            // name that is already present, and Reload replaces the instance.
            Load("App.xml", LoadPropertyContextTaskMode.LoadOnlyIfNotLoaded, null);
            var loaded = NAntPropertyContextManager.Instance.GetContext("App");
            Assert.AreEqual("build01", loaded.GetProperty("Server").Value);

            Load("App.xml", LoadPropertyContextTaskMode.LoadOnlyIfNotLoaded, null);
            Assert.AreSame(loaded, NAntPropertyContextManager.Instance.GetContext("App"));

            // The string passed to Assert.Throws is only NUnit's failure message, so the
            // exception's own text is not checked here.
            Assert.Throws<ArgumentException>(() => Load("App.xml", LoadPropertyContextTaskMode.Load, null), "The context \"App\" was already added!");

            Load("App.xml", LoadPropertyContextTaskMode.Reload, null);
            Assert.AreNotSame(loaded, NAntPropertyContextManager.Instance.GetContext("App"));

            Load("Other.xml", LoadPropertyContextTaskMode.Load, "App");
            Assert.Throws<ArgumentException>(() => Load("Other.xml", LoadPropertyContextTaskMode.Load, "App"), "The child PropertyContext instance \"Other\" was already added!");
            Load("Other.xml", LoadPropertyContextTaskMode.Reload, "App");
            // The backslash path reaches the child. Its Url uses Other's own Server, not the
            // overridden Server of its parent App.
            Assert.AreEqual("http://localhost/Other", _propman.GetProperty(@"App\Other", "Url"));

            Assert.Throws<ArgumentException>(() => Load("Other.xml", LoadPropertyContextTaskMode.Load, "Unknown"), "The parent context \"Unknown\" was not found!");
        }

        [Test]
        public void LoadingAFileWithValidationErrorsFails()
        {
            // Dropping the Url's Description makes the file invalid. The load throws a plain
            // Exception, which Assert.Throws matches by exact type, and adds no context.
            File.WriteAllText(Path.Combine(_dir, "Invalid.xml"), string.Format(CONTEXT, "Invalid").Replace(@" Description=""Url.""", string.Empty));

            var ex = Assert.Throws<Exception>(() => Load("Invalid.xml", LoadPropertyContextTaskMode.Load, null));
            StringAssert.Contains("has validation errors", ex.Message);
            Assert.IsFalse(_propman.HasContext("Invalid"));
        }

        [Test]
        public void StackTasksCreateAStackAndAddAContextToIt()
        {
            Load("App.xml", LoadPropertyContextTaskMode.Load, null);
            Run(new CreatePropertyContextStackTask { StackName = "Build" });
            Run(new AddPropertyContextToStackTask { ContextName = "App", StackName = "Build" });

            Assert.IsTrue(_propman.HasStack("Build"));
            Assert.IsTrue(_propman.HasContext("Build", "App"));
            // Adding to a stack that does not exist throws, and so does creating a stack twice.
            Assert.Throws<ArgumentException>(() => Run(new AddPropertyContextToStackTask { ContextName = "App", StackName = "Unknown" }));
            Assert.Throws<ArgumentException>(() => Run(new CreatePropertyContextStackTask { StackName = "Build" }));
        }

        [Test]
        public void AddRelatedPropertyContextRelatesTheContextByItsName()
        {
            Load("App.xml", LoadPropertyContextTaskMode.Load, null);
            Load("Other.xml", LoadPropertyContextTaskMode.Load, null);
            Run(new AddRelatedPropertyContextTask { ContextName = "App", RelatedContextName = "Other" });

            // The >Other: prefix reads Url from the context related to App.
            Assert.AreEqual("http://localhost/Other", _propman.GetProperty("App", ">Other:Url"));
            Assert.Throws<ArgumentException>(() => Run(new AddRelatedPropertyContextTask { ContextName = "App", RelatedContextName = "Unknown" }));
        }

        [Test]
        public void ClearEmptiesTheManager()
        {
            Load("App.xml", LoadPropertyContextTaskMode.Load, null);
            Run(new CreatePropertyContextStackTask { StackName = "Build" });

            // Clearing removes the loaded contexts and the stacks alike.
            Run(new ClearNAntPropertyContextManagerInstanceTask());

            Assert.IsFalse(_propman.HasContext("App"));
            Assert.IsFalse(_propman.HasStack("Build"));
        }

        [Test]
        public void GetContextPropertyReturnsTheResolvedValue()
        {
            Load("App.xml", LoadPropertyContextTaskMode.Load, null);
            // With this project property set, the one-argument GetProperty reads from App, and Url
            // resolves through the over file's Server.
            _project.Properties[PropertiesManagementFunctions.CURRENT_PROPERTY_CONTEXT_PROPERTY_NAME] = "App";

            Assert.AreEqual("http://build01/App", _propman.GetProperty("App", "Url"));
            Assert.AreEqual("http://build01/App", _propman.GetProperty("Url"));
            Assert.Throws<ArgumentException>(() => _propman.GetProperty("App", "Unknown"), "Could not find any property with the locator \"Unknown\"!");
            Assert.Throws<ArgumentException>(() => _propman.GetProperty("Unknown", "Url"), "The context \"Unknown\" was not found!");
        }

        [Test]
        public void GetStackPropertyReturnsTheResolvedValueOfTheInnermostContext()
        {
            Load("App.xml", LoadPropertyContextTaskMode.Load, null);
            Load("Other.xml", LoadPropertyContextTaskMode.Load, null);
            Run(new CreatePropertyContextStackTask { StackName = "Build" });
            Run(new AddPropertyContextToStackTask { ContextName = "App", StackName = "Build" });
            Run(new AddPropertyContextToStackTask { ContextName = "Other", StackName = "Build" });
            _project.Properties[PropertiesManagementFunctions.CURRENT_PROPERTY_CONTEXT_STACK_PROPERTY_NAME] = "Build";

            // The stack answers with Other's Url, from the context added last.
            Assert.AreEqual("http://localhost/Other", _propman.GetStackProperty("Build", "Url"));
            // The references are resolved through the stack: Other holds the innermost Server.
            Assert.AreEqual("http://localhost/App", _propman.GetStackProperty("App:Url"));
            Assert.Throws<ArgumentException>(() => _propman.GetStackProperty("Unknown", "Url"), "The \"Unknown\" PropertyContextStack instance was not found!");
        }

        [Test]
        public void ChildContextsNamesAndFullNames()
        {
            Load("App.xml", LoadPropertyContextTaskMode.Load, null);
            // The current context is a child that has no children of its own, so
            // GetChildContextsNames without an argument returns null rather than an empty string.
            _project.Properties[PropertiesManagementFunctions.CURRENT_PROPERTY_CONTEXT_PROPERTY_NAME] = @"App\Child1";

            // Names are joined by commas in the order the file lists them, and full names prefix
            // the parent path with a backslash.
            Assert.AreEqual("Child1,Child2", _propman.GetChildContextsNames("App"));
            Assert.AreEqual(@"App\Child1,App\Child2", _propman.GetChildContextsFullNames("App"));
            Assert.IsNull(_propman.GetChildContextsNames());
            Assert.Throws<ArgumentNullException>(() => _propman.GetChildContextsFullNames(null));
        }

        [Test]
        public void NAntProjectPropertiesAreAContextOfTheStack()
        {
            Load("App.xml", LoadPropertyContextTaskMode.Load, null);
            Run(new CreatePropertyContextStackTask { StackName = "Build" });
            Run(new AddPropertyContextToStackTask { ContextName = "App", StackName = "Build" });
            // The project's properties become the last context of the stack, so a Server set
            // afterwards still wins, because the wrapper reads them at lookup time. The App:
            // locator bypasses the wrapper and reads App's own Server.
            NAntPropertyContextManager.Instance.GetStack("Build").AddContext(new NAntProjectPropertyContextWrapper(_project));
            _project.Properties["Server"] = "nant01";

            Assert.AreEqual("nant01", _propman.GetStackProperty("Build", "Server"));
            Assert.AreEqual("http://nant01/App", _propman.GetStackProperty("Build", "Url"));
            Assert.AreEqual("build01", _propman.GetStackProperty("Build", "App:Server"));
        }
    }
}
