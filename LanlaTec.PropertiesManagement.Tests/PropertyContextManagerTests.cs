using LanlaTec.Common.Tests;
using NUnit.Framework;

namespace LanlaTec.PropertiesManagement.Tests
{
    /// <summary>
    /// Verifies the operation of the <see cref="PropertyContextManager"/> class.
    /// </summary>
    [TestFixture]
    public class PropertyContextManagerTests
    {
        /// <summary>
        /// Verifies the operation of the AddContext method.
        /// </summary>
        [Test]
        public void AddContext()
        {
            PropertyContext context1;

            // Instantiate PropertyContextManager instance to test
            var man = new PropertyContextManager();

            // Verifies that when a null value is passed as the context argument an ArgumentException is thrown
            ExceptionAssert.AssertNullArgumentException("ctx", () => man.AddContext(null));

            // Instantiate a new PropertyContext instance to test adding into the PropertyContextManager instance
            var ctx = new PropertyContext();

            // Verifies that when the PropertyContext instance Name property is not set an exception is thrown
            ExceptionAssert.AssertNullReferenceException("context instance name", () => man.AddContext(ctx));

            // Verifies that when the PropertyContext instance Name property is set to an empty string an ArgumentException is thrown
            ctx.Name = "";
            ExceptionAssert.AssertEmptyStringException("context instance name", () => man.AddContext(ctx));

            // Sets the property context instance name
            ctx.Name = "Ctx";

            // Verifies that an empty PropertyContextManager instance context count is equal to 0
            Assert.AreEqual(0, man.GetContextCount());

            // Adds the PropertyContext instance to the PropertyContextManager instance
            man.AddContext(ctx);

            // Verifies that the PropertyContextManager instance context count is equal to 1
            Assert.AreEqual(1, man.GetContextCount());

            // Verifies that when attempting to add an existing PropertyContext instance an ArgumentException is thrown
            Assert.Throws<System.ArgumentException>(() => man.AddContext(ctx), @"The context ""Ctx"" was already added!");

            // Adds the PropertyContext instance to the PropertyContextManager instance replacing existing property context with the same name
            man.AddContext(ctx, true);

            // Verifies that the PropertyContextManager instance context count is still equal to 1
            Assert.AreEqual(1, man.GetContextCount());

            var ctxAlias = "Alias";

            // Adds the PropertyContext instance to the PropertyContextManager instance using a custom alias
            man.AddContext(ctx, ctxAlias);

            // Verifies that the PropertyContextManager instance context count is now 2
            Assert.AreEqual(2, man.GetContextCount());

            // Verifies that when attempting to add an existing PropertyContext instance an ArgumentException is thrown
            Assert.Throws<System.ArgumentException>(() => man.AddContext(ctx, ctxAlias), @"The context ""Ctx"" was already added!");

            // Adds the PropertyContext instance to the PropertyContextManager instance replacing existing property context with the same name or alias
            man.AddContext(ctx, true, ctxAlias);

            // Verifies that the PropertyContextManager instance context count is still equal to 2
            Assert.AreEqual(2, man.GetContextCount());

            // Instantiate a new PropertyContext instance to add
            context1 = new PropertyContext();

            // Sets the instance name
            context1.Name = "Ctx2";

            // Adds the PropertyContext instance to the PropertyContextManager instance
            man.AddContext(context1);

            // Verifies that the PropertyContextManager instance context count is equal to 3
            Assert.AreEqual(3, man.GetContextCount());
        }

        /// <summary>
        /// Verifies the operation of the RemoveContext method.
        /// </summary>
        [Test]
        public void RemoveContext()
        {
            PropertyContext context1, context2, context3, context4;
            string context1Alias;

            // Instantiate PropertyContextManager instance to test
            var man = new PropertyContextManager();

            // Verifies that when passing null or an empty string as an argument to the RemoveContext method 
            // the corresponding exceptions are raised
            ExceptionAssert.AssertNullArgumentException("ctxKey", () => man.RemoveContext(null));
            ExceptionAssert.AssertEmptyStringArgumentException("ctxKey", () => man.RemoveContext(""));

            // Verifies that when attempting to remove a non-existing PropertyContext instance an ArgumentException is thrown
            Assert.Throws<System.ArgumentException>(() => man.RemoveContext("Ctx1"), GetContextNotFoundMessage("Ctx1"));

            // Verifies that an empty PropertyContextManager instance context count is equal to 0
            Assert.AreEqual(0, man.GetContextCount());

            // Instantiate 4 PropertyContext instances
            context1 = new PropertyContext();
            context1.Name = "Ctx1";
            context1Alias = "Ctx1Alias";
            context2 = new PropertyContext();
            context2.Name = "Ctx2";
            context3 = new PropertyContext();
            context3.Name = "Ctx3";
            context4 = new PropertyContext();
            context4.Name = "Ctx4";

            // Verifies that none of the newly created property context instances exist in the empty context manager
            Assert.IsFalse(man.HasContext(context1.Name));
            Assert.IsFalse(man.HasContext(context1Alias));
            Assert.IsFalse(man.HasContext(context2.Name));
            Assert.IsFalse(man.HasContext(context3.Name));
            Assert.IsFalse(man.HasContext(context4.Name));

            // Verifies that an empty PropertyContextManager instance context count is equal to 0
            Assert.AreEqual(0, man.GetContextCount());

            // Add 4 PropertyContext instances
            man.AddContext(context1);
            man.AddContext(context2);
            man.AddContext(context3);
            man.AddContext(context4);
            man.AddContext(context1, context1Alias);

            // Verifies that the PropertyContextManager instance context count is now 5
            Assert.AreEqual(5, man.GetContextCount());

            // Verifies that the newly added property context instances exist in the context manager
            Assert.IsTrue(man.HasContext(context1.Name));
            Assert.IsTrue(man.HasContext(context1Alias));
            Assert.IsTrue(man.HasContext(context2.Name));
            Assert.IsTrue(man.HasContext(context3.Name));
            Assert.IsTrue(man.HasContext(context4.Name));

            // Remove the first PropertyContext instance from the PropertyContextManager instance
            man.RemoveContext(context1.Name);

            // Verifies that the PropertyContextManager instance context count is now 4
            Assert.AreEqual(4, man.GetContextCount());

            // Verifies that the specified property context instances were removed from the manager
            Assert.IsFalse(man.HasContext(context1.Name));

            // Verifies that all other the newly added property context instances still exist in the context manager
            Assert.IsTrue(man.HasContext(context1Alias));
            Assert.IsTrue(man.HasContext(context2.Name));
            Assert.IsTrue(man.HasContext(context3.Name));
            Assert.IsTrue(man.HasContext(context4.Name));


            // Remove the last PropertyContext instance from the PropertyContextManager instance
            man.RemoveContext(context4.Name);

            // Verifies that the PropertyContextManager instance context count is now 3
            Assert.AreEqual(3, man.GetContextCount());

            // Verifies that the specified property context instances were removed from the manager
            Assert.IsFalse(man.HasContext(context1.Name));
            Assert.IsFalse(man.HasContext(context4.Name));

            // Verifies that all other the newly added property context instances still exist in the context manager
            Assert.IsTrue(man.HasContext(context1Alias));
            Assert.IsTrue(man.HasContext(context2.Name));
            Assert.IsTrue(man.HasContext(context3.Name));


            // Remove the second PropertyContext instance from the PropertyContextManager instance
            man.RemoveContext(context2.Name);

            // Verifies that the PropertyContextManager instance context count is now 2
            Assert.AreEqual(2, man.GetContextCount());

            // Verifies that the specified property context instances were removed from the manager
            Assert.IsFalse(man.HasContext(context1.Name));
            Assert.IsFalse(man.HasContext(context2.Name));
            Assert.IsFalse(man.HasContext(context4.Name));

            // Verifies that all other the newly added property context instances still exist in the context manager
            Assert.IsTrue(man.HasContext(context1Alias));
            Assert.IsTrue(man.HasContext(context3.Name));


            // Remove the third PropertyContext instance from the PropertyContextManager instance
            man.RemoveContext(context3.Name);

            // Verifies that the PropertyContextManager instance context count is now 1
            Assert.AreEqual(1, man.GetContextCount());

            // Verifies that the specified property context instances were removed from the manager
            Assert.IsFalse(man.HasContext(context1.Name));
            Assert.IsFalse(man.HasContext(context2.Name));
            Assert.IsFalse(man.HasContext(context3.Name));
            Assert.IsFalse(man.HasContext(context4.Name));

            // Verifies that all other the newly added property context instances still exist in the context manager
            Assert.IsTrue(man.HasContext(context1Alias));

            // Remove the last PropertyContext instance from the PropertyContextManager instance by accessing it using its alias
            man.RemoveContext(context1Alias);

            // Verifies that the PropertyContextManager instance context count is now 0 again
            Assert.AreEqual(0, man.GetContextCount());

            // Verifies that the specified property context instances were removed from the manager
            Assert.IsFalse(man.HasContext(context1.Name));
            Assert.IsFalse(man.HasContext(context1Alias));
            Assert.IsFalse(man.HasContext(context2.Name));
            Assert.IsFalse(man.HasContext(context3.Name));
            Assert.IsFalse(man.HasContext(context4.Name));

            // Verifies that when attempting to remove a non-existing PropertyContext instance an ArgumentException is thrown
            Assert.Throws<System.ArgumentException>(() => man.RemoveContext("Ctx4"), GetContextNotFoundMessage("Ctx4"));
        }

        /// <summary>
        /// Verifies the operation of the GetContext method.
        /// </summary>
        [Test]
        public void GetContext()
        {
            PropertyContext context1, context2, context3, context4;
            string context1Alias;

            // Instantiate PropertyContextManager instance to test
            var man = new PropertyContextManager();

            // Verifies that when passing null or an empty string as an argument to the GetContext method 
            // the corresponding exceptions are raised
            ExceptionAssert.AssertNullArgumentException("ctxKey", () => man.GetContext(null));
            ExceptionAssert.AssertEmptyStringArgumentException("ctxKey", () => man.GetContext(""));

            // Verifies that when attempting to retrieve a non-existing PropertyContext instance an ArgumentException is thrown
            AssertContextNotFoundException("Ctx1", () => man.GetContext("Ctx1"));

            // Instantiates a new PropertyContext instances using the PropertyContext(string) constructor
            context1 = new PropertyContext("Ctx1");

            // Adds the newly instantiated PropertyContext instance to the PropertyContextManager collection
            man.AddContext(context1);

            // Verifies that the instance returned by the call to the GetContext is the one added to the PropertyContextManager instance
            Assert.AreSame(context1, man.GetContext(context1.Name));

            // Instantiates a new PropertyContext instances using the PropertyContext(string) constructor
            context2 = new PropertyContext("Ctx2");

            // Adds the newly instantiated PropertyContext instance to the PropertyContextManager collection
            man.AddContext(context2);

            // Verifies that the instance returned by the call to the GetContext is the one added to the PropertyContextManager instance
            Assert.AreSame(context1, man.GetContext(context1.Name));
            Assert.AreSame(context2, man.GetContext(context2.Name));

            // Instantiates a new PropertyContext instances using the PropertyContext(string) constructor
            context3 = new PropertyContext("Ctx3");

            // Adds the newly instantiated PropertyContext instance to the PropertyContextManager collection
            man.AddContext(context3);

            // Verifies that the instance returned by the call to the GetContext is the one added to the PropertyContextManager instance
            Assert.AreSame(context1, man.GetContext(context1.Name));
            Assert.AreSame(context2, man.GetContext(context2.Name));
            Assert.AreSame(context3, man.GetContext(context3.Name));

            // Instantiates a new PropertyContext instances using the PropertyContext(string) constructor
            context4 = new PropertyContext("Ctx4");

            // Adds the newly instantiated PropertyContext instance to the PropertyContextManager collection
            man.AddContext(context4);

            // Verifies that the instance returned by the call to the GetContext is the one added to the PropertyContextManager instance
            Assert.AreSame(context1, man.GetContext(context1.Name));
            Assert.AreSame(context2, man.GetContext(context2.Name));
            Assert.AreSame(context3, man.GetContext(context3.Name));
            Assert.AreSame(context4, man.GetContext(context4.Name));

            // Add Ctx1 to Context Manager an alias
            context1Alias = "Ctx1Alias";
            man.AddContext(context1, context1Alias);

            // Verifies that the newly added contexts are retrieved correctly
            Assert.AreSame(context1, man.GetContext(context1.Name));
            Assert.AreSame(context2, man.GetContext(context2.Name));
            Assert.AreSame(context3, man.GetContext(context3.Name));
            Assert.AreSame(context4, man.GetContext(context4.Name));
            Assert.AreSame(context1, man.GetContext(context1Alias));

            // Builds a context path structure as follows: Ctx3 is a child context of Ctx2 which is a child context of Ctx1
            context1.AddChildContext(context2);
            context2.AddChildContext(context3);
            context3.AddRelationship(@"Brother", context4);

            // Validates context paths
            Assert.AreSame(context2, man.GetContext(context1.Name + @"\" + context2.Name));
            Assert.AreSame(context1, man.GetContext(context2.Name + "^"));
            Assert.AreSame(context1, man.GetContext(context1.Name + @"\" + context2.Name + "^"));
            Assert.AreSame(context4, man.GetContext(context3.Name + ">" + "Brother"));
            Assert.AreSame(context4, man.GetContext(context1.Name + @"\" + context2.Name + @"\" + context3.Name + "^^" + @"\" + context2.Name + @"\" + context3.Name + ">" + "Brother"));
        }

        /// <summary>
        /// Verifies the operation of the HasContext method.
        /// </summary>
        [Test]
        public void HasContext()
        {
            PropertyContext context1, context2;
            string context1Alias, context2Alias, hasContextFalse, hasContextTrue;

            // Instantiate PropertyContextManager instance to test
            var man = new PropertyContextManager();

            // Verifies that when passing null or an empty string as an argument to the HasContext method 
            // the corresponding exceptions are raised
            ExceptionAssert.AssertNullArgumentException("ctxKey", () => man.HasContext(null));
            ExceptionAssert.AssertEmptyStringArgumentException("ctxKey", () => man.HasContext(""));

            // Instantiates a new PropertyContext and assigns a name to it
            context1 = new PropertyContext();
            context1.Name = "Ctx1";
            context1Alias = "SomeOtherName";

            // Instantiates a second PropertyContext and assigns a name to it
            context2 = new PropertyContext();
            context2.Name = "Ctx2";
            context2Alias = "SomeOtherName2";

            // Assigns two external variables to capture a string to check if the HasContext method returned
            // a correct result for false and for true
            hasContextFalse = "Should return false when it does not find a context!";
            hasContextTrue = "Should return true when it does find a context!";

            // Verifies that when the manager is empty the intended result is returned from the HasContext method
            Assert.IsFalse(man.HasContext(context1.Name), hasContextFalse);
            Assert.IsFalse(man.HasContext(context1Alias), hasContextFalse);
            Assert.IsFalse(man.HasContext(context2.Name), hasContextFalse);
            Assert.IsFalse(man.HasContext(context2Alias), hasContextFalse);

            // Adds a context to the context manager passing only the instance and not specifying an alias
            man.AddContext(context1);

            // Verifies that the newly added context is present
            Assert.IsTrue(man.HasContext(context1.Name), hasContextTrue);
            Assert.IsFalse(man.HasContext(context1Alias), hasContextFalse);
            Assert.IsFalse(man.HasContext(context2.Name), hasContextFalse);
            Assert.IsFalse(man.HasContext(context2Alias), hasContextFalse);

            // Adds the same context to the context manager specifying an alias
            man.AddContext(context1, context1Alias);

            // Verifies that the previously added context is present as well as under the alias
            Assert.IsTrue(man.HasContext(context1.Name), hasContextTrue);
            Assert.IsTrue(man.HasContext(context1Alias), hasContextTrue);
            Assert.IsFalse(man.HasContext(context2.Name), hasContextFalse);
            Assert.IsFalse(man.HasContext(context2Alias), hasContextFalse);

            // Adds another context to the context manager but this time not specifying an alias
            man.AddContext(context2);

            // Verifies that the previously added contexts are still present and that the second context is also present
            Assert.IsTrue(man.HasContext(context1.Name), hasContextTrue);
            Assert.IsTrue(man.HasContext(context1Alias), hasContextTrue);
            Assert.IsTrue(man.HasContext(context2.Name), hasContextTrue);
            Assert.IsFalse(man.HasContext(context2Alias), hasContextFalse);

            // Adds a context to the context manager specifying an alias
            man.AddContext(context2, context2Alias);

            // Verifies that the previously added contexts are still present and that the second context is present with or without the alias
            Assert.IsTrue(man.HasContext(context1.Name), hasContextTrue);
            Assert.IsTrue(man.HasContext(context1Alias), hasContextTrue);
            Assert.IsTrue(man.HasContext(context2.Name), hasContextTrue);
            Assert.IsTrue(man.HasContext(context2Alias), hasContextTrue);
        }

        /// <summary>
        /// Verifies the operation of the AddStack method.
        /// </summary>
        [Test]
        public void AddStack()
        {
            PropertyContextStack stack;

            // Instantiate PropertyContextManager instance to test
            var man = new PropertyContextManager();

            // Verifies that when a null value is passed as the context argument an ArgumentException is thrown
            ExceptionAssert.AssertNullArgumentException("ctx", () => man.AddStack(null));

            // Instantiate a new PropertyContextStack instance to test adding into the PropertyContextManager instance
            var ctx = new PropertyContextStack();

            // Verifies that when the PropertyContextStack instance Name property is not set an exception is thrown
            ExceptionAssert.AssertNullReferenceException("PropertyContextStack instance name", () => man.AddStack(ctx));

            // Verifies that when the PropertyContextStack instance Name property is set to an empty string an ArgumentException is thrown
            ctx.Name = "";
            ExceptionAssert.AssertEmptyStringException("PropertyContextStack instance name", () => man.AddStack(ctx));

            // Sets the property context instance name
            ctx.Name = "Ctx";

            // Verifies that an empty PropertyContextManager instance Stack count is equal to 0
            Assert.AreEqual(0, man.GetStackCount());

            // Adds the PropertyContextStack instance to the PropertyContextManager instance
            man.AddStack(ctx);

            // Verifies that the PropertyContextManager instance Stack count is equal to 1
            Assert.AreEqual(1, man.GetStackCount());

            // Verifies that when attempting to add an existing PropertyContextStack instance an ArgumentException is thrown
            Assert.Throws<System.ArgumentException>(() => man.AddStack(ctx), @"The stack ""Ctx"" was already added!");

            // Adds the PropertyContextStack instance to the PropertyContextManager instance replacing existing property context with the same name
            man.AddStack(ctx, true);

            // Verifies that the PropertyContextManager instance Stack count is still equal to 1
            Assert.AreEqual(1, man.GetStackCount());

            // Verifies that when attempting to add an existing PropertyContextStack instance an ArgumentException is thrown
            Assert.Throws<System.ArgumentException>(() => man.AddStack(ctx), @"The stack ""Ctx"" was already added!");

            // Instantiate a new PropertyContextStack instance to add
            stack = new PropertyContextStack { Name = "Ctx2" };

            // Adds the PropertyContextStack instance to the PropertyContextManager instance
            man.AddStack(stack);

            // Verifies that the PropertyContextManager instance Stack count is equal to 2
            Assert.AreEqual(2, man.GetStackCount());
        }

        /// <summary>
        /// Verifies the operation of the RemoveStack method.
        /// </summary>
        [Test]
        public void RemoveStack()
        {
            PropertyContextStack stack1, stack2, stack3, stack4;

            // Instantiate PropertyContextManager instance to test
            var man = new PropertyContextManager();

            // Verifies that when passing null or an empty string as an argument to the RemoveStack method 
            // the corresponding exceptions are raised
            ExceptionAssert.AssertNullArgumentException("stackName", () => man.RemoveStack(null));
            ExceptionAssert.AssertEmptyStringArgumentException("stackName", () => man.RemoveStack(""));

            // Verifies that when attempting to remove a non-existing PropertyContextStack instance an ArgumentException is thrown
            Assert.Throws<System.ArgumentException>(() => man.RemoveStack("Ctx1"), @"The ""Ctx1"" PropertyContextStack instance was not found!");

            // Verifies that an empty PropertyContextManager instance Stack count is equal to 0
            Assert.AreEqual(0, man.GetStackCount());

            // Instantiate 4 PropertyContextStack instances
            stack1 = new PropertyContextStack { Name = "Stack1" };
            stack2 = new PropertyContextStack { Name = "Stack2" };
            stack3 = new PropertyContextStack { Name = "Stack3" };
            stack4 = new PropertyContextStack { Name = "Stack4" };

            // Verifies that none of the newly created property context instances exist in the empty context manager
            Assert.IsFalse(man.HasStack(stack1.Name));
            Assert.IsFalse(man.HasStack(stack2.Name));
            Assert.IsFalse(man.HasStack(stack3.Name));
            Assert.IsFalse(man.HasStack(stack4.Name));

            // Verifies that an empty PropertyContextManager instance Stack count is equal to 0
            Assert.AreEqual(0, man.GetStackCount());

            // Add 4 PropertyContextStack instances
            man.AddStack(stack1);
            man.AddStack(stack2);
            man.AddStack(stack3);
            man.AddStack(stack4);

            // Verifies that the PropertyContextManager instance Stack count is now 4
            Assert.AreEqual(4, man.GetStackCount());

            // Verifies that the newly added property context instances exist in the context manager
            Assert.IsTrue(man.HasStack(stack1.Name));
            Assert.IsTrue(man.HasStack(stack2.Name));
            Assert.IsTrue(man.HasStack(stack3.Name));
            Assert.IsTrue(man.HasStack(stack4.Name));

            // Remove the first PropertyContextStack instance from the PropertyContextManager instance
            man.RemoveStack(stack1.Name);

            // Verifies that the PropertyContextManager instance Stack count is now 3
            Assert.AreEqual(3, man.GetStackCount());

            // Verifies that the specified property context instances were removed from the manager
            Assert.IsFalse(man.HasStack(stack1.Name));

            // Verifies that all other the newly added property context instances still exist in the context manager
            Assert.IsTrue(man.HasStack(stack2.Name));
            Assert.IsTrue(man.HasStack(stack3.Name));
            Assert.IsTrue(man.HasStack(stack4.Name));


            // Remove the last PropertyContextStack instance from the PropertyContextManager instance
            man.RemoveStack(stack4.Name);

            // Verifies that the PropertyContextManager instance Stack count is now 2
            Assert.AreEqual(2, man.GetStackCount());

            // Verifies that the specified property context instances were removed from the manager
            Assert.IsFalse(man.HasStack(stack1.Name));
            Assert.IsFalse(man.HasStack(stack4.Name));

            // Verifies that all other the newly added property context instances still exist in the context manager
            Assert.IsTrue(man.HasStack(stack2.Name));
            Assert.IsTrue(man.HasStack(stack3.Name));


            // Remove the second PropertyContextStack instance from the PropertyContextManager instance
            man.RemoveStack(stack2.Name);

            // Verifies that the PropertyContextManager instance Stack count is now 1
            Assert.AreEqual(1, man.GetStackCount());

            // Verifies that the specified property context instances were removed from the manager
            Assert.IsFalse(man.HasStack(stack1.Name));
            Assert.IsFalse(man.HasStack(stack2.Name));
            Assert.IsFalse(man.HasStack(stack4.Name));

            // Verifies that all other the newly added property context instances still exist in the context manager
            Assert.IsTrue(man.HasStack(stack3.Name));


            // Remove the third PropertyContextStack instance from the PropertyContextManager instance
            man.RemoveStack(stack3.Name);

            // Verifies that the PropertyContextManager instance Stack count is now 0
            Assert.AreEqual(0, man.GetStackCount());

            // Verifies that the specified property context instances were removed from the manager
            Assert.IsFalse(man.HasStack(stack1.Name));
            Assert.IsFalse(man.HasStack(stack2.Name));
            Assert.IsFalse(man.HasStack(stack3.Name));
            Assert.IsFalse(man.HasStack(stack4.Name));

            // Verifies that when attempting to remove a non-existing PropertyContextStack instance an ArgumentException is thrown
            Assert.Throws<System.ArgumentException>(
                () => man.RemoveStack("Stack4"),
                @"The ""Stack4"" PropertyContextStack instance was not found!");
        }

        /// <summary>
        /// Verifies the operation of the GetStack method.
        /// </summary>
        [Test]
        public void GetStack()
        {
            PropertyContextStack stack1, stack2, stack3, stack4;

            // Instantiate PropertyContextManager instance to test
            var man = new PropertyContextManager();

            // Verifies that when passing null or an empty string as an argument to the GetStack method 
            // the corresponding exceptions are raised
            ExceptionAssert.AssertNullArgumentException("stackName", () => man.GetStack(null));
            ExceptionAssert.AssertEmptyStringArgumentException("stackName", () => man.GetStack(""));

            // Verifies that when attempting to retrieve a non-existing PropertyContextStack instance an ArgumentException is thrown
            Assert.Throws<System.ArgumentException>(() => man.GetStack("Stack1"), GetStackNotFoundMessage("Stack1"));

            // Instantiates a new PropertyContextStack instances using the PropertyContextStack(string) constructor
            stack1 = new PropertyContextStack("Stack1");

            // Adds the newly instantiated PropertyContextStack instance to the PropertyContextManager collection
            man.AddStack(stack1);

            // Verifies that the instance returned by the call to the GetStack is the one added to the PropertyContextManager instance
            Assert.AreSame(stack1, man.GetStack(stack1.Name));

            // Instantiates a new PropertyContextStack instances using the PropertyContextStack(string) constructor
            stack2 = new PropertyContextStack("Stack2");

            // Adds the newly instantiated PropertyContextStack instance to the PropertyContextManager collection
            man.AddStack(stack2);

            // Verifies that the instance returned by the call to the GetStack is the one added to the PropertyContextManager instance
            Assert.AreSame(stack1, man.GetStack(stack1.Name));
            Assert.AreSame(stack2, man.GetStack(stack2.Name));

            // Instantiates a new PropertyContextStack instances using the PropertyContextStack(string) constructor
            stack3 = new PropertyContextStack("Stack3");

            // Adds the newly instantiated PropertyContextStack instance to the PropertyContextManager collection
            man.AddStack(stack3);

            // Verifies that the instance returned by the call to the GetStack is the one added to the PropertyContextManager instance
            Assert.AreSame(stack1, man.GetStack(stack1.Name));
            Assert.AreSame(stack2, man.GetStack(stack2.Name));
            Assert.AreSame(stack3, man.GetStack(stack3.Name));

            // Instantiates a new PropertyContextStack instances using the PropertyContextStack(string) constructor
            stack4 = new PropertyContextStack("Stack4");

            // Adds the newly instantiated PropertyContextStack instance to the PropertyContextManager collection
            man.AddStack(stack4);

            // Verifies that the instance returned by the call to the GetStack is the one added to the PropertyContextManager instance
            Assert.AreSame(stack1, man.GetStack(stack1.Name));
            Assert.AreSame(stack2, man.GetStack(stack2.Name));
            Assert.AreSame(stack3, man.GetStack(stack3.Name));
            Assert.AreSame(stack4, man.GetStack(stack4.Name));

            // Validates stack lookup
            Assert.AreSame(stack1, man.GetStack(stack1.Name));
            Assert.AreSame(stack2, man.GetStack(stack2.Name));
            Assert.AreSame(stack3, man.GetStack(stack3.Name));
            Assert.AreSame(stack4, man.GetStack(stack4.Name));
        }

        /// <summary>
        /// Retrieves the error message returned when the manager does not contain a stack assigned to the specified key.
        /// </summary>
        /// <param name="stackName">The name of the stack not found in the manager.</param>
        /// <returns>The error message.</returns>
        public static string GetStackNotFoundMessage(string stackName)
        {
            return string.Format("The \"{0}\" PropertyContextStack instance was not found!", stackName);
        }

        /// <summary>
        /// Verifies the operation of the HasStack method.
        /// </summary>
        [Test]
        public void HasStack()
        {
            PropertyContextStack stack1, stack2;
            string hasStackFalse, hasStackTrue;

            // Instantiate PropertyContextManager instance to test
            var man = new PropertyContextManager();

            // Verifies that when passing null or an empty string as an argument to the HasContext method 
            // the corresponding exceptions are raised
            ExceptionAssert.AssertNullArgumentException("ctxKey", () => man.HasContext(null));
            ExceptionAssert.AssertEmptyStringArgumentException("ctxKey", () => man.HasContext(""));

            // Instantiates a new PropertyContextStack and assigns a name to it
            stack1 = new PropertyContextStack { Name = "Ctx1" };

            // Instantiates a second PropertyContextStack and assigns a name to it
            stack2 = new PropertyContextStack { Name = "Ctx2" };

            // Assigns two external variables to capture a string to check if the HasStack method returned
            // a correct result for false and for true
            hasStackFalse = "Should return false when it does not find a context!";
            hasStackTrue = "Should return true when it does find a context!";

            // Verifies that when the manager is empty the intended result is returned from the HasStack method
            Assert.IsFalse(man.HasStack(stack1.Name), hasStackFalse);
            Assert.IsFalse(man.HasStack(stack2.Name), hasStackFalse);

            // Adds a stack to the context manager
            man.AddStack(stack1);

            // Verifies that the newly added stack is present
            Assert.IsTrue(man.HasStack(stack1.Name), hasStackTrue);
            Assert.IsFalse(man.HasStack(stack2.Name), hasStackFalse);

            // Adds another stack to the context manager
            man.AddStack(stack2);

            // Verifies that the previously added stack is still present and that the second stack is also present
            Assert.IsTrue(man.HasStack(stack1.Name), hasStackTrue);
            Assert.IsTrue(man.HasStack(stack2.Name), hasStackTrue);
        }

        /// <summary>
        /// Verifies the ocurrence of the <see cref="System.ArgumentException"/> exception when the named context is not found in 
        /// the manager.
        /// </summary>
        /// <param name="ctxName">The name of the context not present in the context manager.</param>
        /// <param name="actionToExecute">The action to execute where the exception is expected.</param>
        public static void AssertContextNotFoundException(string ctxName, TestDelegate actionToExecute)
        {
            Assert.Throws<System.ArgumentException>(actionToExecute, GetContextNotFoundMessage(ctxName));
        }

        /// <summary>
        /// Retrieves the error message returned when the manager does not contain a context assigned to the specified key.
        /// </summary>
        /// <param name="ctxName">The name of the context not found in the manager.</param>
        /// <returns>The error message.</returns>
        public static string GetContextNotFoundMessage(string ctxName)
        {
            return string.Format("The context \"{0}\" was not found!", ctxName);
        }
    }
}
