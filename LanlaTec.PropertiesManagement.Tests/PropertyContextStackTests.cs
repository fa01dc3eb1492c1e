/*
 * Exercises PropertyContextStack through NUnit: argument validation, named relationships to other
 * stacks, layered property lookup across contexts, overrides, aliases, ${...} expansion and
 * switching to a related stack. The tests show the locator grammar the stack accepts. Relationship
 * keys separated by '|' walk into related stacks. An optional 'Context:' or '!Alias:' prefix picks
 * one context, and a bare name takes the property from the most recently added context that has
 * it. Tests that inspect log output clear the inherited Appender first, and the public static
 * helpers at the end bundle recurring context assertions and expected message texts.
 */
using System;
using NUnit.Framework;
using LanlaTec.Common;
using LanlaTec.Common.Tests;

namespace LanlaTec.PropertiesManagement.Tests
{
    /// <summary>
    /// Deriving from LoggedBaseTest supplies Appender and AssertContainsLoggedMessages, which the
    /// ParseValue and SwitchTo tests use to inspect log4net output at Error level.
    /// </summary>
    [TestFixture]
    public class PropertyContextStackTests : LoggedBaseTest
    {
        /// <summary>
        /// Each of the four XML files is loaded with PropertyContext.Deserialize and is expected to
        /// define PROPERTY_NAME with the matching *_VALUE, which lets GetValue show that the latest
        /// added context wins.
        /// </summary>
        public const string FIRST_FILE_PATH = @"./TestFiles/Stack/01.xml";
        public const string FIRST_VALUE = "ValueAtFirst";
        public const string SECOND_FILE_PATH = @"./TestFiles/Stack/02.xml";
        public const string SECOND_VALUE = "ValueAtSecond";
        public const string THIRD_FILE_PATH = @"./TestFiles/Stack/03.xml";
        public const string THIRD_VALUE = "ValueAtThird";
        public const string FOURTH_FILE_PATH = @"./TestFiles/Stack/04.xml";
        public const string FOURTH_VALUE = "ValueAtFourth";
        /// <summary>
        /// The same name is given to hand-built properties, so lookups in related and inner stacks
        /// compete with the file-based ones.
        /// </summary>
        public const string PROPERTY_NAME = "Prop";
        /// <summary>
        /// These relationship keys go to AddRelatedStack, and RELATIONSHIP_1 is also the first
        /// segment of the '|' locators in GetValue.
        /// </summary>
        public const string RELATIONSHIP_1 = "RelationShip1";
        public const string RELATIONSHIP_2 = "RelationShip2";

        /// <summary>
        /// Checks the validation order: the stack's own Name first, then relationshipName, then the
        /// stack argument, then the related stack's Name, and only then is the relationship stored.
        /// Every early call passes nulls, so the exception type reveals which check fired first.
        /// </summary>
        [Test]
        public void AddRelatedStack()
        {
            var stack = new PropertyContextStack();
            // Both arguments are null too, yet the name check on the instance must be the one that
            // fails.
            stack.Name = null;
            ExceptionAssert.AssertNullReferenceException("PropertyContextStack instance name",
                () => stack.AddRelatedStack(null, null));

            stack.Name = String.Empty;
            ExceptionAssert.AssertEmptyStringException("PropertyContextStack instance name",
                () => stack.AddRelatedStack(null, null));

            // With a valid name, the null relationshipName becomes the first failing check.
            stack.Name = "TestStack";
            ExceptionAssert.AssertNullArgumentException("relationshipName", () => stack.AddRelatedStack(null, null));

            ExceptionAssert.AssertEmptyStringArgumentException("relationshipName",
                () => stack.AddRelatedStack("", null));

            // A non-empty key with a null stack isolates the stack argument check.
            ExceptionAssert.AssertNullArgumentException("stack", () => stack.AddRelatedStack("stack", null));

            // A related stack with a null or empty Name is rejected, so both ends of a
            // relationship must be named.
            var relatedStack = new PropertyContextStack();
            relatedStack.Name = null;
            ExceptionAssert.AssertNullReferenceException("PropertyContextStack instance name",
                () => stack.AddRelatedStack("RelationShip", relatedStack));

            relatedStack.Name = String.Empty;
            ExceptionAssert.AssertEmptyStringException("PropertyContextStack instance name",
                () => stack.AddRelatedStack("RelationShip", relatedStack));

            relatedStack.Name = "TestStack2";
            stack.AddRelatedStack("RelationShip", relatedStack);

            // The string is NUnit's failure text, reported if no ArgumentException is thrown;
            // re-adding the key "RelationShip" must throw.
            Assert.Throws<ArgumentException>(
                () => stack.AddRelatedStack("RelationShip", relatedStack),
                "The relationship \"RelationShip\" was already added!");

            // The same stack instance may be registered under a second key; only the relationship
            // key has to be unique.
            stack.AddRelatedStack(RELATIONSHIP_1, relatedStack);

            Assert.Throws<ArgumentException>(
                () => stack.AddRelatedStack(RELATIONSHIP_1, relatedStack),
                "The relationship \"RelationShip1\" was already added!");
        }

        /// <summary>
        /// Unknown relationship keys make GetRelatedStack throw ArgumentException rather than
        /// return null, and registering one key leaves others unresolved.
        /// </summary>
        [Test]
        public void GetRelatedStack()
        {
            var stack = new PropertyContextStack("TestStack");
            ExceptionAssert.AssertNullArgumentException("relationshipName",
                () => stack.GetRelatedStack(null));

            ExceptionAssert.AssertEmptyStringArgumentException("relationshipName",
                () => stack.GetRelatedStack(""));

            Assert.Throws<ArgumentException>(
                () => stack.GetRelatedStack(RELATIONSHIP_1),
                GetRelatedStackNotFoundMessage(RELATIONSHIP_1));

            Assert.Throws<ArgumentException>(
                () => stack.GetRelatedStack(RELATIONSHIP_2),
                GetRelatedStackNotFoundMessage(RELATIONSHIP_2));

            var stack2 = new PropertyContextStack("TestStack2");
            stack.AddRelatedStack(RELATIONSHIP_1, stack2);

            // AreSame confirms the registered instance itself is returned.
            Assert.AreSame(stack2, stack.GetRelatedStack(RELATIONSHIP_1));

            Assert.Throws<ArgumentException>(
                () => stack.GetRelatedStack(RELATIONSHIP_2),
                GetRelatedStackNotFoundMessage(RELATIONSHIP_2));

            var stack3 = new PropertyContextStack("TestStack3");
            stack.AddRelatedStack(RELATIONSHIP_2, stack3);

            // Registering a second key leaves the first mapping intact.
            Assert.AreSame(stack2, stack.GetRelatedStack(RELATIONSHIP_1));
            Assert.AreSame(stack3, stack.GetRelatedStack(RELATIONSHIP_2));
        }

        /// <summary>
        /// Missing keys give false here instead of throwing, while null and empty keys still throw
        /// argument exceptions.
        /// </summary>
        [Test]
        public void HasRelatedStack()
        {
            var stack = new PropertyContextStack("TestStack");

            ExceptionAssert.AssertNullArgumentException("relationshipName",
                () => stack.HasRelatedStack(null));

            ExceptionAssert.AssertEmptyStringArgumentException("relationshipName",
                () => stack.HasRelatedStack(""));

            var stack2 = new PropertyContextStack("TestStack2");

            Assert.IsFalse(stack.HasRelatedStack(RELATIONSHIP_1));
            Assert.IsFalse(stack.HasRelatedStack(RELATIONSHIP_2));

            stack.AddRelatedStack(RELATIONSHIP_1, stack2);
            Assert.IsTrue(stack.HasRelatedStack(RELATIONSHIP_1));
            Assert.IsFalse(stack.HasRelatedStack(RELATIONSHIP_2));

            // stack2 is now registered under both keys, so both report true.
            stack.AddRelatedStack(RELATIONSHIP_2, stack2);
            Assert.IsTrue(stack.HasRelatedStack(RELATIONSHIP_1));
            Assert.IsTrue(stack.HasRelatedStack(RELATIONSHIP_2));
        }
        
        /// <summary>
        /// The body is empty; AddContext is exercised inside GetValue, RemoveContext and
        /// ParseValue.
        /// </summary>
        [Test]
        public void AddContext()
        {

        }

        /// <summary>
        /// Walks GetValue through its locator forms: bare name, 'Context:Name', 'Relationship|...'
        /// chains, '!Alias:' and overrides. Validation runs first on the stack name, then on
        /// propLocator. A stack with no contexts throws InvalidOperationException, and a locator
        /// matching nothing throws ArgumentException.
        /// </summary>
        [Test]
        public void GetValue()
        {
            var stack = new PropertyContextStack();
            stack.Name = null;
            ExceptionAssert.AssertNullReferenceException(
                "PropertyContextStack instance name",
                () => stack.GetValue(null));
            stack.Name = String.Empty;
            ExceptionAssert.AssertEmptyStringException(
                "PropertyContextStack instance name",
                () => stack.GetValue(null));
            stack.Name = "TestStack";
            ExceptionAssert.AssertNullArgumentException("propLocator",
                   () => stack.GetValue(null));
            ExceptionAssert.AssertEmptyStringArgumentException("propLocator",
                  () => stack.GetValue(String.Empty));

            // The locator is well formed, so the failure comes only from the stack having no
            // contexts.
            Assert.Throws<InvalidOperationException>(
                () => stack.GetValue("CtxName:PropName"),
                GetStackDoesNotHaveContextsMessage(stack.Name));

            var first = PropertyContext.Deserialize(FIRST_FILE_PATH);
            var second = PropertyContext.Deserialize(SECOND_FILE_PATH);
            var third = PropertyContext.Deserialize(THIRD_FILE_PATH);
            var fourth = PropertyContext.Deserialize(FOURTH_FILE_PATH);

            // Each AddContext places a context above the earlier ones. A bare lookup goes from
            // ValueAtFirst after one add to ValueAtFourth after four.
            stack.AddContext(first);

            Assert.AreEqual(FIRST_VALUE, stack.GetValue(PROPERTY_NAME).ParsedValue);
            stack.AddContext(second);
            Assert.AreEqual(SECOND_VALUE, stack.GetValue(PROPERTY_NAME).ParsedValue);
            stack.AddContext(third);
            Assert.AreEqual(THIRD_VALUE, stack.GetValue(PROPERTY_NAME).ParsedValue);
            stack.AddContext(fourth);
            Assert.AreEqual(FOURTH_VALUE, stack.GetValue(PROPERTY_NAME).ParsedValue);

            // Qualifying with first.Name skips the later contexts and reads first's own value.
            Assert.AreEqual(FIRST_VALUE,
                            stack.GetValue(String.Format("{0}:{1}", first.Name, PROPERTY_NAME)).ParsedValue,
                            "If the context name was supplied, it should only get the property at that context!");

            // The 'Reference' property's expected ParsedValue is 'ValueAtFourth,ValueAtFirst',
            // built from the constants.
            Assert.AreEqual(FOURTH_VALUE + "," + FIRST_VALUE,
                            stack.GetValue("Reference").ParsedValue);

            // An override placed in second that targets first's Prop makes the context-qualified
            // lookup return 'ValueAtSecond'. It is added after the contexts are on the stack, so
            // overrides are consulted at lookup time.
            var propOverride = new PropertyOverride();
            propOverride.ContextName = first.Name;
            propOverride.PropertyName = PROPERTY_NAME;
            propOverride.Value = SECOND_VALUE;
            second.AddPropertyOverride(propOverride);

            const string MESSAGE = "Should get the value from the higher override!";

            Assert.AreEqual(SECOND_VALUE,
                            stack.GetValue(String.Format("{0}:{1}", first.Name, PROPERTY_NAME)).ParsedValue,
                            MESSAGE);

            // A higher context overriding the same target beats the lower override; after fourth's
            // override the result is 'ValueAtFourth'.
            var propOverride2 = new PropertyOverride();
            propOverride2.ContextName = first.Name;
            propOverride2.PropertyName = PROPERTY_NAME;
            propOverride2.Value = THIRD_VALUE;
            third.AddPropertyOverride(propOverride2);

            Assert.AreEqual(THIRD_VALUE,
                            stack.GetValue(String.Format("{0}:{1}", first.Name, PROPERTY_NAME)).ParsedValue,
                            MESSAGE);

            var propOverride3 = new PropertyOverride();
            propOverride3.ContextName = first.Name;
            propOverride3.PropertyName = PROPERTY_NAME;
            propOverride3.Value = FOURTH_VALUE;
            fourth.AddPropertyOverride(propOverride3);

            Assert.AreEqual(FOURTH_VALUE,
                            stack.GetValue(String.Format("{0}:{1}", first.Name, PROPERTY_NAME)).ParsedValue,
                            MESSAGE);

            // '|' separates a relationship key from the rest of the locator. No relationship is
            // registered yet, so the lookup throws ArgumentException.
            string propLocatorFromAnotherStack = String.Format("{0}|{1}", RELATIONSHIP_1, PROPERTY_NAME);

            Assert.Throws<ArgumentException>(
                () => stack.GetValue(propLocatorFromAnotherStack),
                GetRelatedStackNotFoundMessage(RELATIONSHIP_1));

            // The related stack's Name equals the key here, but resolution goes through the key
            // given to AddRelatedStack, as the 'Inner' stacks below show.
            var anotherStack = new PropertyContextStack(RELATIONSHIP_1);
            stack.AddRelatedStack(RELATIONSHIP_1, anotherStack);

            //Even with the right relationship name, it should not work since there are 
            //no contexts yet in the related stack
            Assert.Throws<InvalidOperationException>(
                () => stack.GetValue(propLocatorFromAnotherStack),
                GetStackDoesNotHaveContextsMessage(anotherStack.Name));

            // OtherCtx lacks Prop. The related stack is no longer empty, so the error changes from
            // no-contexts to property-not-found.
            var firstContext = new PropertyContext("OtherCtx");
            anotherStack.AddContext(firstContext);

            //The stack has contexts now, but the context which holds the property 
            //was not added yet, and we did not use the ctx name
            Assert.Throws<ArgumentException>(
                () => stack.GetValue(propLocatorFromAnotherStack),
                GetPropertyNotFoundMessage(propLocatorFromAnotherStack));

            // Once OtherCtx defines Prop, GetValue returns that Property instance itself.
            Property otherProp = new Property();
            otherProp.Name = PROPERTY_NAME;
            otherProp.Value = "OtherValue";
            firstContext.AddProperty(otherProp);

            Assert.AreSame(otherProp, stack.GetValue(propLocatorFromAnotherStack));

            // Inside a related stack, precedence follows the same latest-added rule as in the
            // outer stack.
            var secondContext = new PropertyContext("AnotherCtx");
            anotherStack.AddContext(secondContext);

            Property anotherProp = new Property();
            anotherProp.Name = PROPERTY_NAME;
            anotherProp.Value = "AnotherValue";
            secondContext.AddProperty(anotherProp);

            //Returns the prop from the last ctx added to the other stack
            Assert.AreSame(anotherProp, stack.GetValue(propLocatorFromAnotherStack));

            // The locator becomes 'RelationShip1|OtherCtx:Prop', combining a relationship hop with
            // a context qualifier.
            propLocatorFromAnotherStack = String.Format("{0}|{1}:{2}", 
                                                        RELATIONSHIP_1, firstContext.Name, PROPERTY_NAME);

            //The supplied ctx name will get the value from this one
            Assert.AreSame(otherProp, stack.GetValue(propLocatorFromAnotherStack));

            // Overrides work inside related stacks as well. GetValue returns the winning
            // PropertyOverride object itself, not the overridden Property.
            var propOverride4 = new PropertyOverride();
            propOverride4.ContextName = firstContext.Name;
            propOverride4.PropertyName = PROPERTY_NAME;
            propOverride4.Value = "AnotherValue";
            secondContext.AddPropertyOverride(propOverride4);

            //Now the prop override in the second ctx should be returned
            Assert.AreSame(propOverride4, stack.GetValue(propLocatorFromAnotherStack));

            // A '!' before the context part selects by Alias instead of Name. Fourth's alias is
            // set after it was added, so aliases are read at lookup time. Fifth has no Prop, and
            // the alias lookup still reaches fourth.
            var fifth = new PropertyContext("Fifth");
            stack.AddContext(fifth);
            fourth.Alias = "4";
            Assert.AreEqual(FOURTH_VALUE, stack.GetValue(String.Format("!4:{0}", PROPERTY_NAME)).Value);

            // An override's ContextName can use the same '!4' alias form. Fifth sits above fourth,
            // so the result becomes '5'.
            var propOverride5 = new PropertyOverride();
            propOverride5.ContextName = "!4";
            propOverride5.PropertyName = PROPERTY_NAME;
            propOverride5.Value = "5";
            fifth.AddPropertyOverride(propOverride5);
            Assert.AreEqual(propOverride5.Value, 
                            stack.GetValue(String.Format("!4:{0}", PROPERTY_NAME)).Value);

            //now lets mess with the other inner stack
            var innerStack = new PropertyContextStack("Inner");
            // The stack and its context are both named 'Inner'. The 'Inner:Prop' locator below
            // still resolves to the context, since the part before ':' names a context.
            var innerStackInnerCtx = new PropertyContext("Inner");
            innerStack.AddContext(innerStackInnerCtx);
            Property innerPropVal = new Property();
            innerPropVal.Name = PROPERTY_NAME;
            innerPropVal.Value = "InnerValue1";
            innerStackInnerCtx.AddProperty(innerPropVal);
            // Registered on anotherStack, not on stack, so it is reachable only by chaining
            // through RELATIONSHIP_1 first.
            anotherStack.AddRelatedStack("InnerStack1", innerStack);

            Assert.AreEqual(innerPropVal.Value,
                            stack.GetValue(String.Format("{0}|InnerStack1|Prop", RELATIONSHIP_1)).Value);

            Assert.AreEqual(innerPropVal.Value,
                            stack.GetValue(String.Format("{0}|InnerStack1|Inner:Prop", RELATIONSHIP_1)).Value);

            // innerStack2 also carries the name 'Inner'. Lookups go by relationship keys, so the
            // duplicate stack name does not clash.
            var innerStack2 = new PropertyContextStack("Inner");
            var innerStack2InnerCtx = new PropertyContext("Inner");
            innerStack2.AddContext(innerStack2InnerCtx);
            Property innerPropVal2 = new Property();
            innerPropVal2.Name = PROPERTY_NAME;
            innerPropVal2.Value = "InnerValue2";
            innerStack2InnerCtx.AddProperty(innerPropVal2);
            innerStack.AddRelatedStack("InnerStack2", innerStack2);

            // Three '|' hops reach innerStack2, and with or without the 'Inner:' qualifier the
            // result is 'InnerValue2'.
            Assert.AreEqual(innerPropVal2.Value, stack.GetValue(String.Format("{0}|InnerStack1|InnerStack2|Prop", RELATIONSHIP_1)).Value);
            Assert.AreEqual(innerPropVal2.Value, stack.GetValue(String.Format("{0}|InnerStack1|InnerStack2|Inner:Prop", RELATIONSHIP_1)).Value);
            // With PropertyNotFoundAction.DoNothing, an unknown first relationship yields null
            // instead of an exception.
            Assert.IsNull(stack.GetValue("Missing|InnerStack1|Prop", PropertyNotFoundAction.DoNothing));
        }

        /// <summary>
        /// Validates ctxName, then checks that adding and removing by name returns the stack to
        /// zero contexts, with GetContext throwing again.
        /// </summary>
        [Test]
        public void RemoveContext()
        {
            var stack = new PropertyContextStack();
            ExceptionAssert.AssertNullArgumentException("ctxName",
                   () => stack.RemoveContext(null));
            ExceptionAssert.AssertEmptyStringArgumentException("ctxName",
                  () => stack.RemoveContext(String.Empty));

            var ctx = new PropertyContext("Ctx");
            AssertDoesNotContainsContext(stack, ctx, 0);
            stack.AddContext(ctx);
            // After one add the context is present at index 0 and the count is 1.
            AssertContainsContext(stack, ctx, 1, 0);
            stack.RemoveContext(ctx.Name);
            AssertDoesNotContainsContext(stack, ctx, 0);
        }

        /// <summary>
        /// ParseValue expands ${locator} placeholders with the same locator rules as GetValue.
        /// Given a Property, it fills that property's ParsedValue and honours its Cache flag.
        /// </summary>
        [Test]
        public void ParseValue()
        {
            var ctx = new PropertyContext("Ctx1");
            Property prop = new Property();
            prop.Name = PROPERTY_NAME;
            prop.Value = "First";
            ctx.AddProperty(prop);
            var stack = new PropertyContextStack("Stack");
            string valueToParse = "Value: ${Prop}";
            stack.AddContext(ctx);
            // With only ctx on the stack, 'Value: ${Prop}' becomes 'Value: First'.
            Assert.AreEqual("Value: First", stack.ParseValue(valueToParse, PropertyNotFoundAction.Log));
            var ctx2 = new PropertyContext("Ctx2");
            stack.AddContext(ctx2);
            Property prop2 = new Property();
            prop2.Name = PROPERTY_NAME;
            prop2.Value = "Second";
            ctx2.AddProperty(prop2);
            // ctx2 was added later, so the same text now yields 'Value: Second'.
            Assert.AreEqual("Value: Second", stack.ParseValue(valueToParse, PropertyNotFoundAction.Log));

            var relatedStack = new PropertyContextStack("Related");
            // ctx now belongs to both stacks, so relatedStack's only Prop is 'First'.
            relatedStack.AddContext(ctx);

            valueToParse = "Value: ${Related|Prop}";
            // Under ThrowError the missing relationship throws ArgumentException. Under Log the
            // same text is logged at Error level and nothing is thrown.
            Assert.Throws<ArgumentException>(() => stack.ParseValue(valueToParse, PropertyNotFoundAction.ThrowError), 
                                             GetRelatedStackNotFoundMessage("Related"));

            // Clearing first ensures only this call's messages are inspected.
            Appender.Clear();
            stack.ParseValue(valueToParse, PropertyNotFoundAction.Log);
            AssertContainsLoggedMessages(log4net.Core.Level.Error, GetRelatedStackNotFoundMessage("Related"));

            stack.AddRelatedStack("Related", relatedStack);
            // Through the relationship, Prop comes from relatedStack, whose only context is ctx,
            // hence 'First' rather than 'Second'.
            Assert.AreEqual("Value: First",
                            stack.ParseValue(valueToParse, PropertyNotFoundAction.Log));

            // PropAtRoot lives in ctx, but its placeholder names PropAtLower, which exists only in
            // ctx2. The nested lookup therefore searches the whole outer stack.
            Property propAtRoot = new Property();
            propAtRoot.Name = "PropAtRoot";
            propAtRoot.Value = "${PropAtLower}";
            ctx.AddProperty(propAtRoot);

            Property propAtLower = new Property();
            propAtLower.Name = "PropAtLower";
            propAtLower.Value = "Value1";
            ctx2.AddProperty(propAtLower);

            // The overload taking a Property writes the expansion into ParsedValue; the first call
            // stores 'Value1'.
            stack.ParseValue(propAtRoot);
            Assert.AreEqual(propAtLower.Value, propAtRoot.ParsedValue);

            // With caching in effect, changing PropAtLower leaves the stored 'Value1' untouched.
            propAtLower.Value = "Value2";

            stack.ParseValue(propAtRoot);
            Assert.AreEqual("Value1", propAtRoot.ParsedValue);

            // With Cache false, each call recomputes: 'Value2' now, then 'Value3' below.
            propAtRoot.Cache = false;
            stack.ParseValue(propAtRoot);
            Assert.AreEqual(propAtLower.Value, propAtRoot.ParsedValue);


            propAtLower.Value = "Value3";
            stack.ParseValue(propAtRoot);
            Assert.AreEqual(propAtLower.Value, propAtRoot.ParsedValue);

            // No context has the alias 'Alias' yet, so the single-argument overload throws
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => stack.ParseValue("${!Alias:PropAtRoot}"),
                                             GetPropertyNotFoundMessage("!Alias:PropAtRoot"));

            ctx.Alias = "Alias";

            // Alias lookup also works inside placeholders. Because Cache is false, the nested
            // value is recomputed as 'Value3'.
            Assert.AreEqual(propAtLower.Value, stack.ParseValue("${!Alias:PropAtRoot}"));

           
            // PropInRelated2 exists only in relatedStack, yet the nested '${PropInRelated2}'
            // inside PropInRelated1 resolves, giving 'ValueInRelated'.
            var relatedCtx = new PropertyContext("Ctx3");
            relatedStack.AddContext(relatedCtx);

            Property propInRelated1 = new Property();
            propInRelated1.Name = "PropInRelated1";
            propInRelated1.Value = "${PropInRelated2}";
            relatedCtx.AddProperty(propInRelated1);

            Property propInRelated2 = new Property();
            propInRelated2.Name = "PropInRelated2";
            propInRelated2.Value = "ValueInRelated";
            relatedCtx.AddProperty(propInRelated2);

            Assert.AreEqual("ValueInRelated",
                            stack.ParseValue("${Related|PropInRelated1}"));
        }

        /// <summary>
        /// Switch accepts only container locators matching CONTAINER_LOCATOR_REGEX. '&gt;Stack'
        /// passes, while 'RelatedStack', '&gt;' and '&gt;Stack.' are rejected. An unregistered key
        /// is logged or thrown according to the action, and once registered Switch returns the
        /// related stack instance.
        /// </summary>
        [Test]
        public void SwitchTo()
        {
            var stack = new PropertyContextStack("Stack");
            
            ExceptionAssert.AssertNullArgumentException("containerLocator",
                   () => stack.Switch(null, PropertyNotFoundAction.Log));
            ExceptionAssert.AssertEmptyStringArgumentException("containerLocator",
                  () => stack.Switch(String.Empty, PropertyNotFoundAction.Log));
            ExceptionAssert.AssertInvalidStringArgumentException(
                "containerLocator", "RelatedStack", 
                PropertyContextStack.CONTAINER_LOCATOR_REGEX,
                () => stack.Switch("RelatedStack", PropertyNotFoundAction.Log));

            ExceptionAssert.AssertInvalidStringArgumentException(
                "containerLocator", ">", 
                PropertyContextStack.CONTAINER_LOCATOR_REGEX,
                () => stack.Switch(">", PropertyNotFoundAction.Log));

            ExceptionAssert.AssertInvalidStringArgumentException(
                "containerLocator", ">Stack.", 
                PropertyContextStack.CONTAINER_LOCATOR_REGEX,
                () => stack.Switch(">Stack.", PropertyNotFoundAction.Log));

            // Clearing first ensures the logged error comes from this Switch call.
            Appender.Clear();
            stack.Switch(">Stack", PropertyNotFoundAction.Log);
            AssertContainsLoggedMessages(log4net.Core.Level.Error,
                                         GetRelatedStackNotFoundMessage("Stack"));

            Assert.Throws<ArgumentException>(() => stack.Switch(">Stack", PropertyNotFoundAction.ThrowError),
                                             GetRelatedStackNotFoundMessage("Stack"));
            // The key 'Stack' equals the outer stack's own name, yet Switch returns anotherStack,
            // so it resolves through related stacks and not the current stack's name.
            var anotherStack = new PropertyContextStack("Another");
            stack.AddRelatedStack("Stack", anotherStack);
            Assert.AreSame(anotherStack, stack.Switch(">Stack", PropertyNotFoundAction.ThrowError));
        }

        /// <summary>
        /// Looks a context up by name and checks presence, total count, stored Name and position.
        /// It returns the context so callers can assert on it further.
        /// </summary>
        public static IPropertyContext AssertContainsContext(PropertyContextStack stack, string ctxName, 
                                                       int count, int expectedIdx)
        {
            IPropertyContext ctx = null;
            Assert.IsTrue(stack.HasContext(ctxName));
            Assert.AreEqual(count, stack.GetContextCount());
            ctx = stack.GetContext(ctxName);
            Assert.AreEqual(ctxName, ctx.Name);
            Assert.AreEqual(expectedIdx, stack.GetIndexOf(ctx.Name));
            return ctx;
        }

        /// <summary>
        /// Same checks as the name-based overload, except AreSame requires the stored instance to
        /// be the given object.
        /// </summary>
        public static void AssertContainsContext(PropertyContextStack stack, IPropertyContext ctx, 
                                                 int count, int expectedIdx)
        {
            Assert.IsTrue(stack.HasContext(ctx.Name));
            Assert.AreEqual(count, stack.GetContextCount());
            Assert.AreSame(ctx, stack.GetContext(ctx.Name));
            Assert.AreEqual(expectedIdx, stack.GetIndexOf(ctx.Name));
        }

        /// <summary>
        /// Delegates by name; count is the expected total without the context.
        /// </summary>
        public static void AssertDoesNotContainsContext(PropertyContextStack stack, IPropertyContext ctx, int count)
        {
            AssertDoesNotContainsContext(stack, ctx.Name, count);
        }

        /// <summary>
        /// Absence is checked three ways: HasContext is false, the count matches, and GetContext
        /// throws ArgumentException.
        /// </summary>
        public static void AssertDoesNotContainsContext(PropertyContextStack stack, string ctxName, int count)
        {
            Assert.IsFalse(stack.HasContext(ctxName));
            Assert.AreEqual(count, stack.GetContextCount());
            AssertContextNotFoundException(ctxName, () => stack.GetContext(ctxName));
        }

        /// <summary>
        /// The formatted text is passed to NUnit as the message reported when no ArgumentException
        /// is thrown.
        /// </summary>
        public static void AssertContextNotFoundException(string ctxName, TestDelegate actionToExecute)
        {
            Assert.Throws<ArgumentException>(actionToExecute,
                String.Format("The \"{0}\" PropertyContext instance was not found!",
                              ctxName));
        }

        /// <summary>
        /// For example, 'RelationShip1' gives: The related stack "RelationShip1" was not found!
        /// </summary>
        public static string GetRelatedStackNotFoundMessage(string relationshipName)
        {
            return String.Format(String.Format("The related stack \"{0}\" was not found!", relationshipName));
        }

        /// <summary>
        /// Builds the property-not-found text for the full locator, including any '|' and ':'
        /// parts.
        /// </summary>
        public static string GetPropertyNotFoundMessage(string propLocator)
        {
            return String.Format("Could not find any property with the locator \"{0}\"!", propLocator);
        }

        /// <summary>
        /// Builds the text used when a stack, outer or related, holds no contexts.
        /// </summary>
        public static string GetStackDoesNotHaveContextsMessage(string stackName)
        {
            return String.Format("The stack \"{0}\" does not have any contexts!", stackName);
        }
    }
}
