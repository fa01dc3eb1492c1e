/*
 * Exercises PropertyContext, a named node in a context tree that holds properties, child contexts,
 * keyed relationships, included contexts and property overrides. The tests build small trees in
 * memory or load XML from ./TestFiles. Many tests first call a method on a context whose name is
 * null, then empty, then pass null, empty or malformed arguments, and only then check real
 * behavior. Locators use a backslash for a child, '^' for the parent, '>' for a relationship, '!'
 * for an alias, a space for an included context, ':' before the property and '.' for nested
 * properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NUnit.Framework;
using LanlaTec.Common.Collections;

using LanlaTec.PropertiesManagement;
using System.IO;
using LanlaTec.Common.Tests;
using log4net.Core;

namespace LanlaTec.PropertiesManagement.Tests
{
	/// <summary>
	/// Derives from LoggedBaseTest, which supplies the Appender, the logged-message assertions used
	/// in GetValue and the TearDown overridden below. The fields are constants, and each test
	/// creates its own contexts, so the only state one test leaves for another is the override file
	/// that Override moves.
	/// </summary>
	[TestFixture]
	public class PropertyContextTests : LoggedBaseTest
	{
		/// <summary>
		/// Relative path, resolved against the process working directory. It is loaded by GetValue,
		/// NavigateToContext and Deserialize, whose expected counts and values (for example four
		/// root properties and two child contexts) depend on this file's contents.
		/// </summary>
		private const string SAMPLE_FILE_PATH = @"./TestFiles/RootCtx.xml";
		/// <summary>
		/// Loaded twice by Override: once on its own and once after the matching .over file has
		/// been put next to it.
		/// </summary>
		private const string OVERRIDE_FILE_PATH = @"./TestFiles/Override.xml";
		/// <summary>
		/// Holds the overriding content under a name other than Override.xml.over. The first half
		/// of Override asserts that none of that content applies while the file sits under this
		/// name.
		/// </summary>
		private const string OVERRIDE_ORIGINAL_OVER_FILE_PATH = @"./TestFiles/_Override.xml.over";
		/// <summary>
		/// The name the override file needs for its content to apply when Override.xml is
		/// deserialized, as the second half of Override shows. It is created by the File.Move in
		/// Override and moved back by TearDown.
		/// </summary>
		private const string OVERRIDE_OVER_FILE_PATH = @"./TestFiles/Override.xml.over";
				
		/// <summary>
		/// Expected values. The root, child, grandchild and Child2 ones must match the texts in
		/// RootCtx.xml, while the two related-context values are assigned to contexts built inside
		/// GetValue itself.
		/// </summary>
		private const string _valueFromProp1AtRoot = "ValueFromProp1AtRoot";
		private const string _valueFromGroup1Prop1AtRoot = "ValueFromProp1AtGroup1AtRoot";
		private const string _valueFromProp1AtChild = "ValueFromProp1AtChild";
		private const string _valueFromProp1AtGrandChild = "ValueFromProp1AtGrandChild";
		private const string _valueFromProp1AtChild2 = "ValueFromProp1AtChild2";
		private const string _valueFromProp1AtRelatedCtx1 = "ValueFromProp1AtRelatedCtx1";
		private const string _valueFromGroup1Prop1AtRelatedCtx2 = "ValueFromProp1AtAtGroup1AtRelatedCtx2";

		/// <summary>
		/// Failure text for AreSame checks that expect GetValue to hand back the PropertyOverride
		/// object registered on the calling context instead of the property it shadows.
		/// </summary>
		private const string _overridenValueMsg = "If there is an override on the called context instance, it should use it.";
		/// <summary>
		/// Value of the override that Child declares in RootCtx.xml for Root:Prop1. Deserialize
		/// reads it directly with GetPropertyOverride, and GetValue reaches it from Child through
		/// '^:Prop1'.
		/// </summary>
		private const string _overrideForRootProp1AtChild = "OverrideForRootProp1AtChild";

		/// <summary>
		/// Loads Override.xml before and after its .over file is present and compares the tree
		/// level by level. Without the file, only the original values exist. With it, Root, Child
		/// and GrandChild get replaced values and descriptions, an AdditionalProp and an
		/// AdditionalCtx; Child's ExistingProp gains a nested property and GrandChild's loses one.
		/// </summary>
		[Test]
		public void Override()
		{
			// First load: the .over file still has its underscore name, so the assertions below
			// pin the unmodified values and the absence of AdditionalProp and AdditionalCtx at
			// each level.
			PropertyContext rootCtx = PropertyContext.Deserialize(OVERRIDE_FILE_PATH);
			Property rootExistingProp = rootCtx.GetProperty("ExistingProp");
			Assert.AreEqual("OriginalValue", rootExistingProp.Value);
			Assert.AreEqual("Original property.", rootExistingProp.Description);
			Assert.IsFalse(rootCtx.HasProperty("AdditionalProp"));
			Assert.IsFalse(rootCtx.HasChildContext("AdditionalCtx"));

			// GetChildContext walks one level at a time; the same pattern below reaches GrandChild
			// through Child.
			PropertyContext childCtx = rootCtx.GetChildContext("Child");
			Property childExistingProp = childCtx.GetProperty("ExistingProp");
			Property childExistingChildProp = childExistingProp.GetProperty("ExistingChildProp");
			// One nested property before overriding. After the .over file is applied, the same
			// lookup counts two.
			Assert.AreEqual(1, childExistingProp.GetPropertiesCount());
			Assert.AreEqual("ChildOriginalValue", childExistingProp.Value);
			Assert.AreEqual("Child original property.", childExistingProp.Description);
			Assert.AreEqual(0, childExistingChildProp.GetPropertiesCount());
			Assert.AreEqual("ExistingChildProp", childExistingChildProp.Value);
			Assert.AreEqual("Existing child property.", childExistingChildProp.Description);
			Assert.IsFalse(childCtx.HasProperty("AdditionalProp"));
			Assert.IsFalse(childCtx.HasChildContext("AdditionalCtx"));

			PropertyContext grandChildCtx = childCtx.GetChildContext("GrandChild");
			Property grandChildExistingProp = grandChildCtx.GetProperty("ExistingProp");
			Property grandChildExistingChildProp = grandChildExistingProp.GetProperty("ExistingGrandChildProp");
			Assert.AreEqual(1, grandChildExistingProp.GetPropertiesCount());
			Assert.AreEqual("GrandChildOriginalValue", grandChildExistingProp.Value);
			Assert.AreEqual("GrandChild original property.", grandChildExistingProp.Description);
			Assert.IsFalse(grandChildCtx.HasProperty("AdditionalProp"));
			Assert.IsFalse(grandChildCtx.HasChildContext("AdditionalCtx"));
			Assert.AreEqual(0, grandChildExistingChildProp.GetPropertiesCount());
			Assert.AreEqual("ExistingGrandChildProp", grandChildExistingChildProp.Value);
			Assert.AreEqual("Existing grandchild property.", grandChildExistingChildProp.Description);

			// Moves the override content to the name that the next Deserialize applies. File.Move
			// throws an IOException when the destination already exists, so a leftover
			// Override.xml.over that was never moved back would stop the test here.
			File.Move(OVERRIDE_ORIGINAL_OVER_FILE_PATH, OVERRIDE_OVER_FILE_PATH);

			// Reloads from the file instead of reusing rootCtx. The overriding content takes
			// effect during deserialization, as the changed values and the new AdditionalCtx at
			// each level show.
			rootCtx = PropertyContext.Deserialize(OVERRIDE_FILE_PATH);
			rootExistingProp = rootCtx.GetProperty("ExistingProp");
			Assert.AreEqual("OverridingValue", rootExistingProp.Value);
			Assert.AreEqual("Overriding property.", rootExistingProp.Description);
			Assert.IsTrue(rootCtx.HasChildContext("AdditionalCtx"));
			Property rootAdditionalProp = rootCtx.GetProperty("AdditionalProp");
			Assert.AreEqual("AdditionalValue", rootAdditionalProp.Value);
			Assert.AreEqual("Additional property.", rootAdditionalProp.Description);

			childCtx = rootCtx.GetChildContext("Child");
			childExistingProp = childCtx.GetProperty("ExistingProp");
			childExistingChildProp = childExistingProp.GetProperty("ExistingChildProp");
			Property childAppendExistingAdditionalProp = childExistingProp.GetProperty("AppendExistingAdditionalProp");
			// Goes from one to two: ExistingChildProp is kept unchanged and
			// AppendExistingAdditionalProp is added beside it.
			Assert.AreEqual(2, childExistingProp.GetPropertiesCount());
			Assert.AreEqual("ChildOverridingValue", childExistingProp.Value);
			Assert.AreEqual("Child overriding property.", childExistingProp.Description);
			Assert.IsTrue(childCtx.HasChildContext("AdditionalCtx"));
			Assert.AreEqual(0, childExistingChildProp.GetPropertiesCount());
			Assert.AreEqual("ExistingChildProp", childExistingChildProp.Value);
			Assert.AreEqual("Existing child property.", childExistingChildProp.Description);
			Assert.AreEqual(0, childAppendExistingAdditionalProp.GetPropertiesCount());
			Assert.AreEqual("AppendExistingAdditionalProp", childAppendExistingAdditionalProp.Value);
			Assert.AreEqual("Append existing additional property.", childAppendExistingAdditionalProp.Description);
			Property childAdditionalProp = childCtx.GetProperty("AdditionalProp");
			Assert.AreEqual("ChildAdditionalValue", childAdditionalProp.Value);
			Assert.AreEqual("Child additional property.", childAdditionalProp.Description);

			grandChildCtx = childCtx.GetChildContext("GrandChild");
			grandChildExistingProp = grandChildCtx.GetProperty("ExistingProp");
			grandChildExistingChildProp = grandChildExistingProp.GetProperty("ExistingGrandChildProp");
			Property grandChildRemoveExistingAdditionalProp = grandChildExistingProp.GetProperty("RemoveExistingAdditionalProp");
			// Stays at one although the content changed. ExistingGrandChildProp is gone and
			// RemoveExistingAdditionalProp takes its place, so 1 - 1 + 1 = 1.
			Assert.AreEqual(1, grandChildExistingProp.GetPropertiesCount());
			Assert.AreEqual("GrandChildOverridingValue", grandChildExistingProp.Value);
			Assert.AreEqual("GrandChild overriding property.", grandChildExistingProp.Description);
			Assert.IsTrue(grandChildCtx.HasChildContext("AdditionalCtx"));
			// GetProperty returns null for an absent nested name rather than throwing, and that
			// null is what shows the removal happened.
			Assert.IsNull(grandChildExistingChildProp);
			Assert.AreEqual(0, childAppendExistingAdditionalProp.GetPropertiesCount());
			Assert.AreEqual("RemoveExistingAdditionalProp", grandChildRemoveExistingAdditionalProp.Value);
			Assert.AreEqual("Remove existing additional property.", grandChildRemoveExistingAdditionalProp.Description);
			Property grandChildAdditionalProp = grandChildCtx.GetProperty("AdditionalProp");
			Assert.AreEqual("GrandChildAdditionalValue", grandChildAdditionalProp.Value);
			Assert.AreEqual("GrandChild additional property.", grandChildAdditionalProp.Description);
		}

		/// <summary>
		/// Runs after every test, so the File.Exists check keeps it quiet in tests that never moved
		/// the file. When Override did move the file, even if an assertion failed midway, the file
		/// goes back to its underscore name and the next run starts from the original state.
		/// </summary>
		public override void TearDown()
		{
			base.TearDown();
			
			if (File.Exists(OVERRIDE_OVER_FILE_PATH))
				File.Move(OVERRIDE_OVER_FILE_PATH, OVERRIDE_ORIGINAL_OVER_FILE_PATH);
		}

		/// <summary>
		/// Covers AddChildContext. A successful add links the child back to its parent, and adding
		/// any name that is already present throws ArgumentException.
		/// </summary>
		[Test]
		public void AddChildContext()
		{
			PropertyContext ctx = new PropertyContext();
			// The parent has no name yet and the argument is null too, but the expected failure is
			// about the context name, so the parent's own name is checked before the argument.
			ExceptionAssert.AssertNullReferenceException("context instance name", delegate
			{
				ctx.AddChildContext(null);
			});

			ctx.Name = string.Empty;
			// An empty name fails with a different error than a null one, and both come before any
			// check of the child.
			ExceptionAssert.AssertEmptyStringException("context instance name", delegate
			{
				ctx.AddChildContext(null);
			});

			ctx.Name = "Ctx";
			PropertyContext child1 = new PropertyContext();
			child1.Name = null;			
			// Once the parent is named, the same null and empty checks apply to the child's name.
			ExceptionAssert.AssertNullReferenceException("context instance name", delegate
			{
				ctx.AddChildContext(child1);
			});
			
			child1.Name = string.Empty;
			ExceptionAssert.AssertEmptyStringException("context instance name", delegate
			{
				ctx.AddChildContext(child1);
			});

			child1.Name = "Child1";

			string notContainsErrorMsg = "Context should not have been added!";
			string containsErrorMsg = "Context should have been added!";

			Assert.IsFalse(ctx.HasChildContext(child1.Name), notContainsErrorMsg);
			ctx.AddChildContext(child1);
			// AreSame compares references, so ParentContext must be this very instance and not an
			// equal copy.
			Assert.AreSame(child1.ParentContext, ctx);
			// Re-adding the same child throws. In NUnit the string after the delegate is only the
			// failure message shown if nothing is thrown; these Throws calls do not compare the
			// exception text.
			Assert.Throws<ArgumentException>(delegate { ctx.AddChildContext(child1); }, "The child PropertyContext instance \"Child1\" was already added!");
			Assert.IsTrue(ctx.HasChildContext(child1.Name), containsErrorMsg);

			PropertyContext child2 = new PropertyContext();
			child2.Name = null;
			ExceptionAssert.AssertNullReferenceException("context instance name", delegate
			{
				ctx.AddChildContext(child2);
			});

			child2.Name = string.Empty;
			ExceptionAssert.AssertEmptyStringException("context instance name", delegate
			{
				ctx.AddChildContext(child2);
			});

			child2.Name = "Child2";

			// Adding a second child leaves the first registered. Both are looked up by name after
			// the add.
			Assert.IsTrue(ctx.HasChildContext(child1.Name), containsErrorMsg);
			Assert.IsFalse(ctx.HasChildContext(child2.Name), containsErrorMsg);
			ctx.AddChildContext(child2);
			Assert.AreSame(child2.ParentContext, ctx);

			Assert.IsTrue(ctx.HasChildContext(child1.Name), containsErrorMsg);
			Assert.IsTrue(ctx.HasChildContext(child2.Name), containsErrorMsg);

			// After two adds, each name is still rejected as a duplicate.
			Assert.Throws<ArgumentException>(delegate { ctx.AddChildContext(child1); }, "The child PropertyContext instance \"Child1\" was already added!");
			Assert.Throws<ArgumentException>(delegate { ctx.AddChildContext(child2); }, "The child PropertyContext instance \"Child2\" was already added!");
		}

		/// <summary>
		/// Covers AddRelationship. Checks run in this order: context name, relationship key (null,
		/// then empty), related context name, duplicate key.
		/// </summary>
		[Test]
		public void AddRelationship()
		{
			PropertyContext ctx = new PropertyContext();
			ExceptionAssert.AssertNullReferenceException("context instance name", delegate
			{
				ctx.AddRelationship(null, null);
			});
			
			ctx.Name = string.Empty;
			ExceptionAssert.AssertEmptyStringException("context instance name", delegate
			{
				ctx.AddRelationship(null, null);
			});

			ctx.Name = "Ctx";
			// The related context is also null here, yet the failure names relationshipKey, so the
			// key is validated before the context argument.
			ExceptionAssert.AssertNullArgumentException("relationshipKey", delegate
			{
				ctx.AddRelationship(null, null);
			});

			ExceptionAssert.AssertEmptyStringArgumentException("relationshipKey", delegate
			{
				ctx.AddRelationship(string.Empty, null);
			});

			// A related context must itself have a non-empty name before it can be related.
			PropertyContext relatedCtx1 = new PropertyContext();
			relatedCtx1.Name = null;
			ExceptionAssert.AssertNullReferenceException("context instance name", delegate
			{
				ctx.AddRelationship("Brother", relatedCtx1);
			});

			relatedCtx1.Name = string.Empty;
			ExceptionAssert.AssertEmptyStringException("context instance name", delegate
			{
				ctx.AddRelationship("Brother", relatedCtx1);
			});
			
			relatedCtx1.Name = "RelatedCtx1";

			string notContainsErrorMsg = "Context should not have been added!";
			string containsErrorMsg = "Context should have been added!";

			// No relationship exists yet, so the key is unknown before the add.
			Assert.IsFalse(ctx.HasRelationship("Brother"), notContainsErrorMsg);
			ctx.AddRelationship("Brother", relatedCtx1);
			// A second add under an existing key throws, even with the same context instance.
			Assert.Throws<ArgumentException>(delegate { ctx.AddRelationship("Brother", relatedCtx1); }, "The relationship \"Brother\" was already added!");
			Assert.IsTrue(ctx.HasRelationship("Brother"), containsErrorMsg);

			PropertyContext relatedCtx2 = new PropertyContext();
			relatedCtx2.Name = null;
			ExceptionAssert.AssertNullReferenceException("context instance name", delegate
			{
				ctx.AddRelationship("Sister", relatedCtx2);
			});

			relatedCtx2.Name = string.Empty;
			ExceptionAssert.AssertEmptyStringException("context instance name", delegate
			{
				ctx.AddRelationship("Sister", relatedCtx2);
			});
			
			relatedCtx2.Name = "RelatedCtx2";

			Assert.IsTrue(ctx.HasRelationship("Brother"), containsErrorMsg);
			Assert.IsFalse(ctx.HasRelationship("Sister"), containsErrorMsg);
			ctx.AddRelationship("Sister", relatedCtx2);

			Assert.IsTrue(ctx.HasRelationship("Brother"), containsErrorMsg);
			Assert.IsTrue(ctx.HasRelationship("Sister"), containsErrorMsg);
			
			// The key alone identifies a relationship. Reusing 'Brother' or 'Sister' throws
			// whichever context is passed, so one context cannot hold two relationships under the
			// same key.
			Assert.Throws<ArgumentException>(delegate { ctx.AddRelationship("Brother", relatedCtx1); }, "The relationship \"Brother\" was already added!");
			Assert.Throws<ArgumentException>(delegate { ctx.AddRelationship("Brother", relatedCtx2); }, "The relationship \"Brother\" was already added!");
			Assert.Throws<ArgumentException>(delegate { ctx.AddRelationship("Sister", relatedCtx1); }, "The relationship \"Sister\" was already added!");
			Assert.Throws<ArgumentException>(delegate { ctx.AddRelationship("Sister", relatedCtx2); }, "The relationship \"Sister\" was already added!");
		}

		/// <summary>
		/// Covers RemoveIncludedContext. It uses the same name checks, with the argument called
		/// includedCtxName. Removal is by name, and removing a name that was never included throws
		/// ArgumentException.
		/// </summary>
		[Test]
		public void RemoveIncludedContext()
		{
            PropertyContext ctx = new PropertyContext();
            ExceptionAssert.AssertNullReferenceException("context instance name", delegate
            {
                ctx.RemoveIncludedContext(null);
            });

            ctx.Name = string.Empty;
            ExceptionAssert.AssertEmptyStringException("context instance name", delegate
            {
                ctx.RemoveIncludedContext(null);
            });

            ctx.Name = "Ctx";
            // Null and empty argument names are argument errors once the receiving context has a
            // valid name.
            ExceptionAssert.AssertNullArgumentException("includedCtxName", delegate
            {
                ctx.RemoveIncludedContext(null);
            });

            ExceptionAssert.AssertEmptyStringArgumentException("includedCtxName", delegate
            {
                ctx.RemoveIncludedContext(string.Empty);
            });

            // The constructor overload taking a string sets Name, which the later lookups rely on.
            PropertyContext ctx1 = new PropertyContext("Ctx1");
            PropertyContext ctx2 = new PropertyContext("Ctx2");

			// A context is not counted as included in itself: removing its own name from ctx1's
			// empty list throws like any other unknown name.
			Assert.Throws<ArgumentException>(delegate { ctx1.RemoveIncludedContext(ctx1.Name); }, GetCouldNotFindIncludedContextMsg("Ctx1"));
            Assert.Throws<ArgumentException>(delegate { ctx1.RemoveIncludedContext(ctx2.Name); }, GetCouldNotFindIncludedContextMsg("Ctx2"));

			// Included contexts are registered under their Name. The helper checks both
			// GetIncludedContext and HasIncludedContext.
			ctx.AddContextToIncludedList(ctx1);
			ctx.AddContextToIncludedList(ctx2);

            AssertContainsIncludedContext(ctx, ctx1);
            AssertContainsIncludedContext(ctx, ctx2);

            // Removing one included context leaves the other reachable.
            ctx.RemoveIncludedContext(ctx1.Name);
            AssertDoesNotContainsIncludedContext(ctx, ctx1);
            AssertContainsIncludedContext(ctx, ctx2);

            ctx.RemoveIncludedContext(ctx2.Name);
            AssertDoesNotContainsIncludedContext(ctx, ctx1);
            AssertDoesNotContainsIncludedContext(ctx, ctx2);
        }

        /// <summary>
        /// Covers AddContextToIncludedList. It starts with an empty name rather than a null one,
        /// then checks the argument itself, the included context's name and duplicates.
        /// </summary>
        [Test]
        public void AddContextToIncludedList()
        {
            PropertyContext ctx = new PropertyContext();
            ctx.Name = string.Empty;
            ExceptionAssert.AssertEmptyStringException("context instance name", delegate
            {
                ctx.HasIncludedContext(null);
            });

            ctx.Name = "Ctx";
            // A null context to include is an argument error, not a name error.
            ExceptionAssert.AssertNullArgumentException("ctxToInclude", delegate
            {
                ctx.AddContextToIncludedList(null);
            });

            PropertyContext ctxToInclude = new PropertyContext();
            ExceptionAssert.AssertNullReferenceException("context instance name", delegate
            {
                ctx.AddContextToIncludedList(ctxToInclude);
            });

            ctxToInclude.Name = string.Empty;
            ExceptionAssert.AssertEmptyStringException("context instance name", delegate
            {
                ctx.AddContextToIncludedList(ctxToInclude);
            });

            // The included context shares the including context's name 'Ctx', and the add still
            // succeeds.
            ctxToInclude.Name = "Ctx";
            AssertDoesNotContainsIncludedContext(ctx, ctxToInclude);
            ctx.AddContextToIncludedList(ctxToInclude);
            AssertContainsIncludedContext(ctx, ctxToInclude);
            // Including the same instance a second time throws ArgumentException.
            Assert.Throws<ArgumentException>(delegate { ctx.AddContextToIncludedList(ctxToInclude); }, GetAlreadyIncludedCtxMsg("Ctx"));
        }
		
        /// <summary>
        /// Intended text for a duplicate include, passed as NUnit's failure message in
        /// AddContextToIncludedList.
        /// </summary>
        string GetAlreadyIncludedCtxMsg(string ctxName)
        {
            return string.Format("The context \"{0}\" was already included!", ctxName);
        }

		/// <summary>
		/// Covers RemoveRelationship. Removal is by key: an unknown key throws, and removing
		/// 'Brother' leaves 'Sister' in place.
		/// </summary>
		[Test]
		public void RemoveRelationship()
		{
			PropertyContext ctx = new PropertyContext();
            ExceptionAssert.AssertNullReferenceException("context instance name", delegate
            {
                ctx.RemoveRelationship(null);
            });

            ctx.Name = string.Empty;
            ExceptionAssert.AssertEmptyStringException("context instance name", delegate
            {
                ctx.RemoveRelationship(null);
            });

            ctx.Name = "Ctx";
            // Key validation comes after the context name check, as in AddRelationship.
            ExceptionAssert.AssertNullArgumentException("relationshipKey", delegate
            {
                ctx.RemoveRelationship(null);
            });

            ExceptionAssert.AssertEmptyStringArgumentException("relationshipKey", delegate
            {
                ctx.RemoveRelationship(string.Empty);
            });

			// No relationship has been added yet, so any key is unknown and removal throws
			// ArgumentException rather than doing nothing.
			Assert.Throws<ArgumentException>(delegate { ctx.RemoveRelationship("RelCtx"); }, @"The relationship ""RelCtx"" was not found!");

			PropertyContext rel1= new PropertyContext("RelCtx1");
			PropertyContext rel2 = new PropertyContext("RelCtx2");
			ctx.AddRelationship("Brother", rel1);
			ctx.AddRelationship("Sister", rel2);

			Assert.IsTrue(ctx.HasRelationship("Brother"));
			Assert.IsTrue(ctx.HasRelationship("Sister"));
			ctx.RemoveRelationship("Brother");
			
			Assert.IsFalse(ctx.HasRelationship("Brother"));
			Assert.IsTrue(ctx.HasRelationship("Sister"));
			ctx.RemoveRelationship("Sister");

			Assert.IsFalse(ctx.HasRelationship("Brother"));
			Assert.IsFalse(ctx.HasRelationship("Sister"));
		}

		/// <summary>
		/// Removing a child by name detaches it both ways: the parent no longer reports it, and the
		/// child's ParentContext becomes null.
		/// </summary>
		[Test]
		public void RemoveChildContext()
		{
            PropertyContext ctx = new PropertyContext();
            ExceptionAssert.AssertNullReferenceException("context instance name", delegate
            {
                ctx.RemoveChildContext(null);
            });

            ctx.Name = string.Empty;
            // The name checks fire before the null argument is looked at.
            ExceptionAssert.AssertEmptyStringException("context instance name", delegate
            {
                ctx.RemoveChildContext(null);
            });

            ctx.Name = "Ctx";
			PropertyContext ctx1 = new PropertyContext("Child1");
			PropertyContext ctx2 = new PropertyContext("Child2");

			// Child contexts built with a name are not attached anywhere until AddChildContext.
			Assert.IsFalse(ctx.HasChildContext(ctx1.Name));
			Assert.IsFalse(ctx.HasChildContext(ctx2.Name));
			
            ctx.AddChildContext(ctx1);
			ctx.AddChildContext(ctx2);

			Assert.IsTrue(ctx.HasChildContext(ctx1.Name));
			Assert.IsTrue(ctx.HasChildContext(ctx2.Name));

			ctx.RemoveChildContext(ctx1.Name);
			// GetFullName depends on this reset: once detached, a context's full name starts at
			// itself.
			Assert.IsNull(ctx1.ParentContext);
			Assert.IsFalse(ctx.HasChildContext(ctx1.Name));
			Assert.IsTrue(ctx.HasChildContext(ctx2.Name));

			ctx.RemoveChildContext(ctx2.Name);
			Assert.IsNull(ctx2.ParentContext);
			Assert.IsFalse(ctx.HasChildContext(ctx1.Name));
			Assert.IsFalse(ctx.HasChildContext(ctx2.Name));
		}

		/// <summary>
		/// Membership follows AddChildContext and RemoveChildContext by name. Each change affects
		/// the named child and leaves the other as it was.
		/// </summary>
		[Test]
		public void HasChildContext()
		{
            PropertyContext ctx = new PropertyContext();
            ExceptionAssert.AssertNullReferenceException("context instance name", delegate
            {
                ctx.HasRelationship(null);
            });

            ctx.Name = string.Empty;
            ExceptionAssert.AssertEmptyStringException("context instance name", delegate
            {
                ctx.HasRelationship(null);
            });

            ctx.Name = "Ctx";
			// Two named children are used so that removing one can be checked against the other.
			PropertyContext ctx1 = new PropertyContext("Child1");
			PropertyContext ctx2 = new PropertyContext("Child2");

			Assert.IsFalse(ctx.HasChildContext(ctx1.Name));
			Assert.IsFalse(ctx.HasChildContext(ctx2.Name));
			
			ctx.AddChildContext(ctx1);
			ctx.AddChildContext(ctx2);

			Assert.IsTrue(ctx.HasChildContext(ctx1.Name));
			Assert.IsTrue(ctx.HasChildContext(ctx2.Name));

			ctx.RemoveChildContext(ctx1.Name);

			Assert.IsFalse(ctx.HasChildContext(ctx1.Name));
			Assert.IsTrue(ctx.HasChildContext(ctx2.Name));

			ctx.RemoveChildContext(ctx2.Name);

			Assert.IsFalse(ctx.HasChildContext(ctx1.Name));
			Assert.IsFalse(ctx.HasChildContext(ctx2.Name));
		}

		/// <summary>
		/// Covers HasIncludedContext. It validates its argument like the other methods, then
		/// reports false until the name is included and false again after removal.
		/// </summary>
		[Test]
		public void HasIncludedContext()
		{
            PropertyContext ctx = new PropertyContext();
            ctx.Name = string.Empty;
            ExceptionAssert.AssertEmptyStringException("context instance name", delegate
            {
                ctx.HasIncludedContext(null);
            });

            // Null and empty names throw instead of returning false.
            ctx.Name = "Ctx";
            ExceptionAssert.AssertNullArgumentException("includedCtxName", delegate
            {
                ctx.HasIncludedContext(null);
            });

            ExceptionAssert.AssertEmptyStringArgumentException("includedCtxName", delegate
            {
                ctx.HasIncludedContext(string.Empty);
            });

            PropertyContext ctx1 = new PropertyContext("Ctx1");
            PropertyContext ctx2 = new PropertyContext("Ctx2");

            Assert.IsFalse(ctx.HasIncludedContext(ctx1.Name));
			Assert.IsFalse(ctx.HasIncludedContext(ctx2.Name));
			
            ctx.AddContextToIncludedList(ctx1);
			Assert.IsTrue(ctx.HasIncludedContext(ctx1.Name));
			Assert.IsFalse(ctx.HasIncludedContext(ctx2.Name));

			ctx.AddContextToIncludedList(ctx2);
			Assert.IsTrue(ctx.HasIncludedContext(ctx1.Name));
			Assert.IsTrue(ctx.HasIncludedContext(ctx2.Name));

			ctx.RemoveIncludedContext(ctx1.Name);
			Assert.IsFalse(ctx.HasIncludedContext(ctx1.Name));
			Assert.IsTrue(ctx.HasIncludedContext(ctx2.Name));

			ctx.RemoveIncludedContext(ctx2.Name);
            Assert.IsFalse(ctx.HasIncludedContext(ctx1.Name));
			Assert.IsFalse(ctx.HasIncludedContext(ctx2.Name));
		}

		/// <summary>
		/// Covers HasRelationship. It validates the context name and then the key before any
		/// lookup.
		/// </summary>
		[Test]
		public void HasRelationship()
		{
            PropertyContext ctx = new PropertyContext();
            ExceptionAssert.AssertNullReferenceException("context instance name", delegate
            {
                ctx.HasRelationship(null);
            });

            ctx.Name = string.Empty;
            ExceptionAssert.AssertEmptyStringException("context instance name", delegate
            {
                ctx.HasRelationship(null);
            });

            ctx.Name = "Ctx";
            ExceptionAssert.AssertNullArgumentException("relationshipKey", delegate
            {
                ctx.HasRelationship(null);
            });

            ExceptionAssert.AssertEmptyStringArgumentException("relationshipKey", delegate
            {
                ctx.HasRelationship(string.Empty);
            });

            // Two distinct related contexts with the same name are accepted under different keys,
            // because the key identifies a relationship.
            PropertyContext rel1 = new PropertyContext("Ctx");
			PropertyContext rel2 = new PropertyContext("Ctx");

			Assert.IsFalse(ctx.HasRelationship(rel1.Name));
			Assert.IsFalse(ctx.HasRelationship(rel2.Name));
			ctx.AddRelationship("Brother", rel1);
			ctx.AddRelationship("Sister", rel2);
			
			Assert.IsTrue(ctx.HasRelationship("Brother"));
			Assert.IsTrue(ctx.HasRelationship("Sister"));

			// Removing by key flips only that key's result.
			ctx.RemoveRelationship("Brother");

			Assert.IsFalse(ctx.HasRelationship("Brother"));
			Assert.IsTrue(ctx.HasRelationship("Sister"));

			ctx.RemoveRelationship("Sister");

			Assert.IsFalse(ctx.HasRelationship("Brother"));
			Assert.IsFalse(ctx.HasRelationship("Sister"));
		}

		/// <summary>
		/// Covers GetRelationship. It validates like HasRelationship and returns the registered
		/// instance.
		/// </summary>
		[Test]
		public void GetRelationship()
		{
            PropertyContext ctx = new PropertyContext();
            ExceptionAssert.AssertNullReferenceException("context instance name", delegate
            {
                ctx.GetRelationship(null);
            });

            ctx.Name = string.Empty;
            ExceptionAssert.AssertEmptyStringException("context instance name", delegate
            {
                ctx.GetRelationship(null);
            });

            ctx.Name = "Ctx";
            ExceptionAssert.AssertNullArgumentException("relationshipKey", delegate
            {
                ctx.GetRelationship(null);
            });

            ExceptionAssert.AssertEmptyStringArgumentException("relationshipKey", delegate
            {
                ctx.GetRelationship(string.Empty);
            });

            // An unknown key throws ArgumentException rather than returning null.
            Assert.Throws<ArgumentException>(delegate { ctx.GetRelationship("RelCtx"); }, @"The relationship ""RelCtx"" was not found!");

			PropertyContext rel1 = new PropertyContext("RelCtx1");
			PropertyContext rel2 = new PropertyContext("RelCtx2");
			ctx.AddRelationship("Brother", rel1);
			ctx.AddRelationship("Sister", rel2);

			// Returns the very instance registered under the key, not a copy.
			Assert.AreSame(rel1, ctx.GetRelationship("Brother"));
			Assert.AreSame(rel2, ctx.GetRelationship("Sister"));
		}

		/// <summary>
		/// Covers GetChildContext. Unknown child names throw ArgumentException instead of returning
		/// null: before any add, after adding only the other child, and after removal.
		/// </summary>
		[Test]
		public void GetChildContext()
		{
            PropertyContext ctx = new PropertyContext();
            ExceptionAssert.AssertNullReferenceException("context instance name", delegate
            {
                ctx.GetChildContext(null);
            });

            ctx.Name = string.Empty;
            ExceptionAssert.AssertEmptyStringException("context instance name", delegate
            {
                ctx.GetChildContext(null);
            });

            ctx.Name = "Ctx";
			PropertyContext child1= new PropertyContext("Child1");
			PropertyContext child2 = new PropertyContext("Child2");

			// Creating a context with a name does not make it a child; lookup fails until
			// AddChildContext.
			Assert.Throws<ArgumentException>(delegate { ctx.GetChildContext(child1.Name); }, @"The child PropertyContext instance ""Child1"" was not found!");
			Assert.Throws<ArgumentException>(delegate { ctx.GetChildContext(child2.Name); }, @"The child PropertyContext instance ""Child2"" was not found!");
			
			ctx.AddChildContext(child1);
			Assert.AreSame(child1, ctx.GetChildContext(child1.Name));
			Assert.Throws<ArgumentException>(delegate { ctx.GetChildContext(child2.Name); }, @"The child PropertyContext instance ""Child2"" was not found!");
			
			ctx.AddChildContext(child2);
			Assert.AreSame(child1, ctx.GetChildContext(child1.Name));
			Assert.AreSame(child2, ctx.GetChildContext(child2.Name));
			
			// Once removed, a child is unreachable by name while its sibling still resolves.
			ctx.RemoveChildContext(child1.Name);
			Assert.Throws<ArgumentException>(delegate { ctx.GetChildContext(child1.Name); }, @"The child PropertyContext instance ""Child1"" was not found!");
			Assert.AreSame(child2, ctx.GetChildContext(child2.Name));

			ctx.RemoveChildContext(child2.Name);
			Assert.Throws<ArgumentException>(delegate { ctx.GetChildContext(child1.Name); }, @"The child PropertyContext instance ""Child1"" was not found!");
			Assert.Throws<ArgumentException>(delegate { ctx.GetChildContext(child2.Name); }, @"The child PropertyContext instance ""Child2"" was not found!");
		}
        
		/// <summary>
		/// Covers GetIncludedContext. Lookup throws until the name is included, then returns the
		/// registered instance.
		/// </summary>
		[Test]
		public void GetIncludedContext()
		{
            PropertyContext ctx = new PropertyContext();
            ExceptionAssert.AssertNullReferenceException("context instance name", delegate
            {
                ctx.AddChildContext(null);
            });

            ctx.Name = string.Empty;
            ExceptionAssert.AssertEmptyStringException("context instance name", delegate
            {
                ctx.AddChildContext(null);
            });

            ctx.Name = "Ctx";
            // Argument validation uses the parameter name includedCtxName, the same as
            // HasIncludedContext and RemoveIncludedContext.
            ExceptionAssert.AssertNullArgumentException("includedCtxName", delegate
            {
                ctx.GetIncludedContext(null);
            });

            ExceptionAssert.AssertEmptyStringArgumentException("includedCtxName", delegate
            {
                ctx.GetIncludedContext(string.Empty);
            });

			PropertyContext ctx1 = new PropertyContext("Ctx1");
			PropertyContext ctx2 = new PropertyContext("Ctx2");

			Assert.Throws<ArgumentException>(delegate { ctx.GetIncludedContext(ctx1.Name); }, GetCouldNotFindIncludedContextMsg(ctx1.Name));
			Assert.Throws<ArgumentException>(delegate { ctx.GetIncludedContext(ctx2.Name); }, GetCouldNotFindIncludedContextMsg(ctx2.Name));
			
			ctx.AddContextToIncludedList(ctx1);
			Assert.AreSame(ctx1, ctx.GetIncludedContext(ctx1.Name));
			Assert.Throws<ArgumentException>(delegate { ctx.GetIncludedContext(ctx2.Name); }, GetCouldNotFindIncludedContextMsg(ctx2.Name));
			
			// Adding a second included context leaves the first retrievable.
			ctx.AddContextToIncludedList(ctx2);
			Assert.AreSame(ctx1, ctx.GetIncludedContext(ctx1.Name));
			Assert.AreSame(ctx2, ctx.GetIncludedContext(ctx2.Name));
		}
		
        /// <summary>
        /// Covers AddPropertyOverride. It validates the context name, the override object, then
        /// ContextName and PropertyName (null, empty, then against a regular expression). A
        /// successful add sets the override's Context. A second override with the same key throws
        /// unless the replace flag is true.
        /// </summary>
        [Test]
        public void AddPropertyOverride()
        {
            PropertyContext ctx = new PropertyContext();
            ExceptionAssert.AssertNullReferenceException("context instance name", delegate
            {
                ctx.AddPropertyOverride(null);
            });

            ctx.Name = string.Empty;
            ExceptionAssert.AssertEmptyStringException("context instance name", delegate
            {
                ctx.AddPropertyOverride(null);
            });

            ctx.Name = "Ctx";
            // A null override is an argument error reported as propOver.
            ExceptionAssert.AssertNullArgumentException("propOver", delegate
            {
                ctx.AddPropertyOverride(null);
            });

            PropertyOverride propOver = new PropertyOverride();
            propOver.ContextName = null;
            ExceptionAssert.AssertNullReferenceException("ContextName", delegate
            {
                ctx.AddPropertyOverride(propOver);
            });

            propOver.ContextName = string.Empty;
            ExceptionAssert.AssertEmptyStringException("ContextName", delegate
            {
                ctx.AddPropertyOverride(propOver);
            });

            // Names that fail the name patterns: one starts with the relationship marker '>', one
            // ends with ':' and no property, and one combines context, relationship and property
            // in a single name.
            string[] invalidNames = new string[]
            {
                ">PRop",
                ">Related:Prop",
                "Context:",
                "Context>Related:PropName"
            };

            foreach (string invalidName in invalidNames)
            {
                propOver.ContextName = invalidName;
                // ContextName is checked against PropertyContext.NAME_FULL_REGEX, while
                // PropertyName below is checked against PropertyOverride.PROPERTY_NAME_FULL_REGEX.
                ExceptionAssert.AssertInvalidStringException("ContextName", propOver.ContextName, PropertyContext.NAME_FULL_REGEX, delegate
                {
                    ctx.AddPropertyOverride(propOver);
                });
            }

            // A plain name passes. ContextName does not have to match any existing context for the
            // add to succeed.
            propOver.ContextName = "ContextName";

            propOver.PropertyName = null;
            ExceptionAssert.AssertNullReferenceException("PropertyName", delegate
            {
                ctx.AddPropertyOverride(propOver);
            });

            propOver.PropertyName = string.Empty;
            ExceptionAssert.AssertEmptyStringException("PropertyName", delegate
            {
                ctx.AddPropertyOverride(propOver);
            });

            foreach (string invalidName in invalidNames)
            {
                propOver.PropertyName = invalidName;
                ExceptionAssert.AssertInvalidStringException("PropertyName", propOver.PropertyName, PropertyOverride.PROPERTY_NAME_FULL_REGEX, delegate
                {
                    ctx.AddPropertyOverride(propOver);
                });
            }

            propOver.PropertyName = "PropertyName";
            // Adding sets the override's Context back-reference to the receiving context.
            ctx.AddPropertyOverride(propOver);
            Assert.AreSame(ctx, propOver.Context);

            // A distinct object with the same ContextName and PropertyName clashes with propOver,
            // so duplicates are detected by these names, not by reference.
            PropertyOverride copyOver = new PropertyOverride()
            {
                ContextName = propOver.ContextName,
                PropertyName = propOver.PropertyName
            };

            Assert.Throws<ArgumentException>(delegate { ctx.AddPropertyOverride(copyOver); }, GetPropertyOverrideAlreadyAddedMsg(copyOver.GetKey()));
            Assert.AreSame(ctx, propOver.Context);
            Assert.IsNull(copyOver.Context);
            // Worked sequence: propOver is stored (Context = ctx); copyOver without the flag is
            // rejected and keeps Context null; with the flag, copyOver replaces it, giving
            // copyOver.Context = ctx and propOver.Context = null; the reverse step restores the
            // first state.
            ctx.AddPropertyOverride(copyOver, true);
            Assert.AreSame(ctx, copyOver.Context);
            Assert.IsNull(propOver.Context);
            Assert.Throws<ArgumentException>(delegate { ctx.AddPropertyOverride(copyOver); }, GetPropertyOverrideAlreadyAddedMsg(propOver.GetKey()));
            ctx.AddPropertyOverride(propOver, true);
            Assert.AreSame(ctx, propOver.Context);
            Assert.IsNull(copyOver.Context);
        }
        
        /// <summary>
        /// Setting Name keeps a property called 'Name' in step with it. A non-empty value creates
        /// or updates it, while null or empty removes it.
        /// </summary>
        [Test]
        public void Name()
        {
            PropertyContext ctx = new PropertyContext();
            Assert.IsFalse(ctx.HasProperty("Name"));
            ctx.Name = string.Empty;
            Assert.IsFalse(ctx.HasProperty("Name"));
            ctx.Name = null;
            Assert.IsFalse(ctx.HasProperty("Name"));
            // A name with spaces fails NAME_FULL_REGEX.
            ExceptionAssert.AssertInvalidStringException("context instance name", "Name With Spaces", PropertyContext.NAME_FULL_REGEX, delegate
            {
                ctx.Name = "Name With Spaces";
            });

            // The rejected assignment leaves no 'Name' property behind.
            Assert.IsFalse(ctx.HasProperty("Name"));
            ctx.Name = "ContextName";
            // The property's value follows each later assignment, as the second name shows.
            Assert.AreEqual("ContextName", ctx.GetProperty("Name").Value);

            ctx.Name = "ContextName2";
            Assert.AreEqual("ContextName2", ctx.GetProperty("Name").Value);

            // Clearing to null after a valid name removes the property again; the empty string at
            // the end has the same effect.
            ctx.Name = null;
            Assert.IsFalse(ctx.HasProperty("Name"));

            ctx.Name = "ContextName3";
            Assert.AreEqual("ContextName3", ctx.GetProperty("Name").Value);

            ctx.Name = string.Empty;
            Assert.IsFalse(ctx.HasProperty("Name"));
        }

        /// <summary>
        /// Covers AddProperty. Validation order is context name, null property, then property name
        /// (null, empty, pattern). A dot, which locators use between nested properties, is rejected
        /// in a name, and so are spaces and symbols.
        /// </summary>
        [Test]
        public void AddProperty()
        {
            PropertyContext ctx = new PropertyContext();
            ExceptionAssert.AssertNullReferenceException("context instance name", delegate
            {
                ctx.AddProperty(null);
            });

            ctx.Name = string.Empty;
            ExceptionAssert.AssertEmptyStringException("context instance name", delegate
            {
                ctx.AddProperty(null);
            });

            ctx.Name = "Ctx";
            // A null property is an argument error reported as property.
            ExceptionAssert.AssertNullArgumentException("property", delegate
            {
                ctx.AddProperty(null);
            });

            Property prop1 = new Property();
            prop1.Name = null;
            ExceptionAssert.AssertNullReferenceException("property name", delegate
            {
                ctx.AddProperty(prop1);
            });

            prop1.Name = string.Empty;
            ExceptionAssert.AssertEmptyStringException("property name", delegate
            {
                ctx.AddProperty(prop1);
            });

            string[] invalidNames = new string[] 
            {
                "Name.WithDot",
                "Name With Spaces",
                @"Name With ! special $ Characters {"
            };

            foreach (string invalidName in invalidNames)
            {
                prop1.Name = invalidName;
                // Property names are matched against PropertiesHolder.NAME_FULL_REGEX, not the
                // context name pattern.
                ExceptionAssert.AssertInvalidStringException("property name", invalidName, PropertiesHolder.NAME_FULL_REGEX, delegate
                {
                    ctx.AddProperty(prop1);
                });
            }

            prop1.Name = "Prop1";
            ctx.AddProperty(prop1);
            // Adding sets the property's Context back-reference to the receiving context.
            Assert.AreSame(ctx, prop1.Context);
            Assert.IsTrue(ctx.HasProperty("Prop1"), "Property must have been added!");
            Assert.Throws<ArgumentException>(delegate { ctx.AddProperty(prop1); }, GetPropertyAlreadyAddedMsg("Prop1"));
            // A different object with the same name clashes too, so duplicates are detected by
            // name and not by reference.
            Property prop2 = new Property { Name = prop1.Name };
            Assert.Throws<ArgumentException>(delegate { ctx.AddProperty(prop2); }, GetPropertyAlreadyAddedMsg("Prop1"));
            Assert.AreSame(ctx, prop1.Context);
            Assert.IsNull(prop2.Context);
            // With the replace flag, the newcomer takes the slot and the old property's Context is
            // cleared to null. The next two steps swap them back the same way.
            ctx.AddProperty(prop2, true);
            Assert.AreSame(ctx, prop2.Context);
            Assert.IsNull(prop1.Context);
            Assert.Throws<ArgumentException>(delegate { ctx.AddProperty(prop1); }, GetPropertyAlreadyAddedMsg("Prop1"));
            ctx.AddProperty(prop1, true);
            Assert.AreSame(ctx, prop1.Context);
            Assert.IsNull(prop2.Context);
        }

        /// <summary>
        /// Intended text for a duplicate property, used as an NUnit failure message.
        /// </summary>
        public static string GetPropertyAlreadyAddedMsg(string propName)
        {
            return string.Format("Property \"{0}\" was already added!", propName);
        }

        /// <summary>
        /// Covers RemoveProperty. The name argument is matched against
        /// PropertiesHolder.NAME_FULL_REGEX, so a malformed name is an argument error. An unknown
        /// valid name throws ArgumentException, and a removal clears the removed property's Context
        /// while leaving its siblings.
        /// </summary>
        [Test]
        public void RemoveProperty()
        {
            PropertyContext ctx = new PropertyContext();
            ExceptionAssert.AssertNullReferenceException("context instance name", delegate
            {
                ctx.RemoveProperty(null);
            });

            ctx.Name = string.Empty;
            ExceptionAssert.AssertEmptyStringException("context instance name", delegate
            {
                ctx.RemoveProperty(null);
            });

            ctx.Name = "Ctx";
            ExceptionAssert.AssertNullArgumentException("propName", delegate
            {
                ctx.RemoveProperty(null);
            });

            ExceptionAssert.AssertEmptyStringArgumentException("propName", delegate
            {
                ctx.RemoveProperty(string.Empty);
            });

            // This runs before any property exists, so 'Prop1' is unknown and the call throws.
            Assert.Throws<ArgumentException>(delegate { ctx.RemoveProperty(@"Prop1"); }, @"The property named ""Prop1"" was not found!");

            string[] invalidNames = new string[] 
            {
                "Name.WithDot",
                "Name With Spaces",
                @"Name With ! special $ Characters {"
            };

            foreach (string invalidName in invalidNames)
            {                
                // Each malformed name fails the pattern check as an argument error before any
                // lookup.
                ExceptionAssert.AssertInvalidStringArgumentException("propName", invalidName, PropertiesHolder.NAME_FULL_REGEX, delegate
                {
                    ctx.RemoveProperty(invalidName);
                });
            }
            
            Property prop1 = new Property { Name = "Prop1"};
            Property prop2 = new Property { Name = "Prop2" };
            ctx.AddProperty(prop1);
            ctx.AddProperty(prop2);
            
            // Prop2 stays registered and keeps its Context after Prop1 is removed.
            ctx.RemoveProperty("Prop1");
            Assert.IsNull(prop1.Context);
            Assert.IsFalse(ctx.HasProperty("Prop1"), "Property should have been removed!");
            Assert.IsTrue(ctx.HasProperty("Prop2"), "Property should not have been removed!");
            ctx.RemoveProperty("Prop2");
            Assert.IsNull(prop1.Context);
            Assert.IsNull(prop2.Context);
            Assert.IsFalse(ctx.HasProperty("Prop1"), "Property should have been removed!");
            Assert.IsFalse(ctx.HasProperty("Prop2"), "Property should have been removed!");            
        }

        [Test]
        public void HasPropertyOverride()
		{
		}
		
        /// <summary>
        /// Covers GetValue: failure handling, locator navigation, overrides, included contexts and
        /// circular references. With no PropertyNotFoundAction, a missing property throws and logs
        /// an Error. With Log it returns null and logs. With DoNothing it returns null and logs
        /// nothing at Error level.
        /// </summary>
        [Test]
        public void GetValue()
        {
            PropertyContext dummyCtx = new PropertyContext();
            ExceptionAssert.AssertNullReferenceException("context instance name", delegate
            {
                dummyCtx.GetValue(null);
            });

            dummyCtx.Name = string.Empty;
            ExceptionAssert.AssertEmptyStringException("context instance name", delegate
            {
                dummyCtx.GetValue(null);
            });

            dummyCtx.Name = "Root";
            // The locator is validated only after the context name, and null and empty locators
            // are argument errors.
            ExceptionAssert.AssertNullArgumentException("propLocator", delegate
            {
                dummyCtx.GetValue(null);
            });

            ExceptionAssert.AssertEmptyStringArgumentException("propLocator", delegate
            {
                dummyCtx.GetValue(string.Empty);
            });

            // Testing the {PropertyNotFoundAction.ThrowError} action            
            base.Appender.Clear();
            // The appender was cleared just before, so the log check sees only this call's entry,
            // whose text contains the locator.
            Assert.Throws<ArgumentException>(delegate { dummyCtx.GetValue("Prop1"); }, GetCouldNotFindPropertyMsg("Prop1"));
            AssertContainsLoggedMessages(Level.Error, GetCouldNotFindPropertyMsg("Prop1"));

            base.Appender.Clear();
            Assert.Throws<ArgumentException>(delegate { dummyCtx.GetValue("Group1.InvalidProp"); }, GetCouldNotFindPropertyMsg("Group1.InvalidProp"));
            AssertContainsLoggedMessages(Level.Error, GetCouldNotFindPropertyMsg("Group1.InvalidProp"));

			base.Appender.Clear();
			// Climbing with '^' fails because dummyCtx has no parent.
			Assert.Throws<ArgumentException>(delegate { dummyCtx.GetValue(@"^:Prop1"); }, GetCouldNotFindPropertyMsg("^:Prop1"));
            AssertContainsLoggedMessages(Level.Error, GetCouldNotFindPropertyMsg("^:Prop1"));
            
            // Testing the {PropertyNotFoundAction.Log} action            
            base.Appender.Clear();
            // Log turns the same failure into a null return while still writing the Error entry.
            Assert.IsNull(dummyCtx.GetValue("Prop1", PropertyNotFoundAction.Log));
            AssertContainsLoggedMessages(Level.Error, GetCouldNotFindPropertyMsg("Prop1"));

            base.Appender.Clear();
            Assert.IsNull(dummyCtx.GetValue("Group1.InvalidProp", PropertyNotFoundAction.Log));
            AssertContainsLoggedMessages(Level.Error, GetCouldNotFindPropertyMsg("Group1.InvalidProp"));
            
            base.Appender.Clear();
            Assert.IsNull(dummyCtx.GetValue(@"^:Prop1", PropertyNotFoundAction.Log));
            AssertContainsLoggedMessages(Level.Error, GetCouldNotFindPropertyMsg(@"^:Prop1"));

            // Child and relationship steps fail too, because dummyCtx has neither children nor
            // relationships.
            base.Appender.Clear();
            Assert.IsNull(dummyCtx.GetValue(@"\Child:Prop1", PropertyNotFoundAction.Log));
            AssertContainsLoggedMessages(Level.Error, GetCouldNotFindPropertyMsg(@"\Child:Prop1"));

            base.Appender.Clear();
            Assert.IsNull(dummyCtx.GetValue(@">Related:Prop1", PropertyNotFoundAction.Log));
            AssertContainsLoggedMessages(Level.Error, GetCouldNotFindPropertyMsg(@">Related:Prop1"));

            // Testing the {PropertyNotFoundAction.DoNothing} action            
            base.Appender.Clear();
            // DoNothing returns null for each failing form, and the check after these calls finds
            // no Error entry.
            Assert.IsNull(dummyCtx.GetValue("Prop1", PropertyNotFoundAction.DoNothing));
            Assert.IsNull(dummyCtx.GetValue("Group1.InvalidProp", PropertyNotFoundAction.DoNothing));
            Assert.IsNull(dummyCtx.GetValue(@"\Child:Prop1", PropertyNotFoundAction.DoNothing));
            Assert.IsNull(dummyCtx.GetValue(@">Related:Prop1", PropertyNotFoundAction.DoNothing));

            AssertDoesNotContainsLoggedMessages(Level.Error);

            // Fresh load of RootCtx.xml: Root with children Child (holding GrandChild) and Child2
            // (holding its own GrandChild).
            PropertyContext rootCtx = PropertyContext.Deserialize(SAMPLE_FILE_PATH);
            PropertyContext childCtx = rootCtx.GetChildContext("Child");
            PropertyContext child2Ctx = rootCtx.GetChildContext("Child2");
            PropertyContext grandChildCtx = childCtx.GetChildContext("GrandChild");
            PropertyContext grandChild2Ctx = child2Ctx.GetChildContext("GrandChild");

            // Both related contexts are named 'Ctx'. One holds Prop1 directly and the other holds
            // it inside the group property Group1, so '>Brother:Group1.Prop1' combines a
            // relationship with a nested path.
            PropertyContext relatedCtx1 = new PropertyContext("Ctx");
            relatedCtx1.AddProperty(new Property
            {
                Name = "Prop1",
                Value = _valueFromProp1AtRelatedCtx1
            });

            PropertyContext relatedCtx2 = new PropertyContext("Ctx");
            Property relatedGroup1 = new Property
            {
                Name = "Group1"
            };

            relatedGroup1.AddProperty(new Property
            {
                Name = "Prop1",
                Value = _valueFromGroup1Prop1AtRelatedCtx2
            });

            relatedCtx2.AddProperty(relatedGroup1);

            // The same key 'Brother' is used on two different contexts; keys clash only within one
            // context.
            child2Ctx.AddRelationship("Brother", relatedCtx1);
            grandChildCtx.AddRelationship("Brother", relatedCtx2);

            string getPropertyShouldBeReturned = "Should get the correct property navigating from the current context.";
            // GetProperty reads the context's own property. GetValue resolves a locator, and a
            // locator with no context part looks on the calling context.
            Assert.AreEqual(_valueFromProp1AtRoot, rootCtx.GetProperty("Prop1").Value);
            Assert.AreEqual(_valueFromProp1AtRoot, rootCtx.GetValue("Prop1").Value);
            // A locator starting with a backslash descends from the calling context, here from
            // Root into Child.
            Assert.AreEqual(_valueFromProp1AtChild, rootCtx.GetValue(@"\Child:Prop1").Value, getPropertyShouldBeReturned);

            // ContextName is the plain name 'Child', not the full path Root\Child.
            PropertyOverride childOverride = new PropertyOverride()
            {
                ContextName = childCtx.Name,
                PropertyName = "Prop1",
                Value = "Child1OverridenValue"
            };

            rootCtx.AddPropertyOverride(childOverride);
            // From Root, the lookup through Child returns the override object itself, because the
            // override is registered on the context where the lookup started.
            Assert.AreSame(childOverride, rootCtx.GetValue(@"\Child:Prop1"), _overridenValueMsg);
            // Before any GrandChild override is registered on Root, GrandChild's own Prop1 comes
            // back.
            Assert.AreEqual(_valueFromProp1AtGrandChild, rootCtx.GetValue(@"\Child\GrandChild:Prop1").Value, getPropertyShouldBeReturned);

            PropertyOverride grandChild1Override = new PropertyOverride()
            {
                ContextName = grandChildCtx.Name,
                PropertyName = "Prop1",
                Value = "GrandChild1OverridenValue"
            };

            rootCtx.AddPropertyOverride(grandChild1Override);
            Assert.AreSame(grandChild1Override, rootCtx.GetValue(@"\Child\GrandChild:Prop1"), _overridenValueMsg);
            // Worked path: '\Child\GrandChild' descends two levels and '^^' climbs two, landing on
            // Root, whose Prop1 is returned.
            Assert.AreEqual(_valueFromProp1AtRoot, rootCtx.GetValue(@"\Child\GrandChild^^:Prop1").Value, getPropertyShouldBeReturned);
            // Trace: Root, Child, GrandChild, Child (^), GrandChild, Root (^^), Child, Root (^),
            // so Root's Prop1 results.
            Assert.AreEqual(_valueFromProp1AtRoot, rootCtx.GetValue(@"\Child\GrandChild^\GrandChild^^\Child^:Prop1").Value, getPropertyShouldBeReturned);
            Assert.AreEqual(_valueFromProp1AtChild2, rootCtx.GetValue(@"\Child2:Prop1").Value, getPropertyShouldBeReturned);
            // After a child step, '>Brother' follows the relationship set on Child2 and gives
            // RelatedCtx1's Prop1.
            Assert.AreEqual(_valueFromProp1AtRelatedCtx1, rootCtx.GetValue(@"\Child2>Brother:Prop1").Value, getPropertyShouldBeReturned);
            Assert.AreEqual(_valueFromGroup1Prop1AtRelatedCtx2, rootCtx.GetValue(@"\Child\GrandChild>Brother:Group1.Prop1").Value, getPropertyShouldBeReturned);
            Assert.AreEqual(_valueFromProp1AtRelatedCtx1, child2Ctx.GetValue(@">Brother:Prop1").Value, getPropertyShouldBeReturned);
            Assert.AreEqual(_valueFromGroup1Prop1AtRelatedCtx2, grandChildCtx.GetValue(@">Brother:Group1.Prop1").Value, getPropertyShouldBeReturned);
            // Child declares an override for Root:Prop1 in the XML, so climbing from Child yields
            // the override value. The same climb from Child2, which has no overrides, yields
            // Root's plain value.
            Assert.AreEqual(_overrideForRootProp1AtChild, childCtx.GetValue(@"^:Prop1").Value, getPropertyShouldBeReturned);
            Assert.AreEqual(_valueFromProp1AtRoot, child2Ctx.GetValue(@"^:Prop1").Value, getPropertyShouldBeReturned);
            // From GrandChild, '^^' reaches Root, and GrandChild's own override for
            // Root:Group1.Prop1 supplies the value.
            Assert.AreEqual("OverrideForRootGroup1Prop1AtGrandChild", grandChildCtx.GetValue(@"^^:Group1.Prop1").Value, getPropertyShouldBeReturned);
            Assert.AreEqual(_valueFromGroup1Prop1AtRelatedCtx2, grandChildCtx.GetValue(@">Brother:Group1.Prop1").Value, getPropertyShouldBeReturned);

            // Testing included contexts
            PropertyContext includedCtx1 = new PropertyContext("IncludedCtx1");
            Property includedProp1 = new Property
            {
                Name = "Prop1",
                Value = "IncludedValue1"
            };

            includedCtx1.AddProperty(includedProp1);
            // A bare context name before ':' resolves among included contexts, so the lookup
            // throws until IncludedCtx1 is added to Root's included list.
            Assert.Throws<ArgumentException>(delegate { rootCtx.GetValue("IncludedCtx1:Prop1"); }, GetCouldNotFindPropertyMsg("IncludedCtx1:Prop1"));
            rootCtx.AddContextToIncludedList(includedCtx1);
            Assert.AreEqual(includedProp1.Value, rootCtx.GetValue("IncludedCtx1:Prop1").Value);

            PropertyContext includedCtx2 = new PropertyContext("IncludedCtx2");
            Property includedProp2 = new Property
            {
                Name = "Prop1",
                Value = "IncludedValue2"
            };

            includedCtx2.AddProperty(includedProp2);
            Assert.Throws<ArgumentException>(delegate { rootCtx.GetValue("IncludedCtx2:Prop1"); }, GetCouldNotFindPropertyMsg("IncludedCtx2:Prop1"));
            rootCtx.AddContextToIncludedList(includedCtx2);
            // A second included context resolves independently; each name reaches its own Prop1.
            Assert.AreEqual(includedProp2.Value, rootCtx.GetValue("IncludedCtx2:Prop1").Value);

            PropertyOverride includedOver1 = new PropertyOverride();
            includedOver1.ContextName = includedCtx1.Name;
            includedOver1.PropertyName = includedProp1.Name;
            includedOver1.Value = "IncludedValueOverride1";
            // An override whose ContextName is the included context's name shadows that context's
            // property when read through Root.
            rootCtx.AddPropertyOverride(includedOver1);
            Assert.AreEqual(includedOver1.Value, rootCtx.GetValue("IncludedCtx1:Prop1").Value);
            // Removed before ContextName changes, so the re-add below does not clash with the
            // earlier entry.
            rootCtx.RemovePropertyOverride(includedProp1.GetFullName());

            // '!Alias' targets the context carrying that alias. None does yet, so the included
            // property's own value is returned.
            includedOver1.ContextName = @"!Alias";
            rootCtx.AddPropertyOverride(includedOver1);
            Assert.AreEqual(includedProp1.Value, rootCtx.GetValue("IncludedCtx1:Prop1").Value);

            // Once IncludedCtx1 gets the alias, the stored override applies without being
            // re-added, so the alias is matched at lookup time.
            includedCtx1.Alias = "Alias";
            Assert.AreEqual(includedOver1.Value, rootCtx.GetValue("IncludedCtx1:Prop1").Value);

            // '${Name}' inside a value refers to another property. A property that refers to
            // itself makes GetValue throw ArgumentException, and the expected sequence lists the
            // entry property and then the repeated one.
            Property selfReferenceProperty = new Property()
            {
                Name = "SelfReferenceProperty",
                Value = @"${SelfReferenceProperty}"
            };

            rootCtx.AddProperty(selfReferenceProperty);
            Assert.Throws<ArgumentException>(delegate { rootCtx.GetValue("SelfReferenceProperty"); }, GetCircularReferenceMessage(new string[] { "Root:SelfReferenceProperty", "Root:SelfReferenceProperty" }));
            
            Property circularReferenceProp1 = new Property()
            {
                Name = "CircularReferenceProp1",
                Value = @"${CircularReferenceProp2}"
            };

            rootCtx.AddProperty(circularReferenceProp1);
            Property circularReferenceProp2 = new Property()
            {
                Name = "CircularReferenceProp2",
                Value = @"${CircularReferenceProp1}"
            };

            rootCtx.AddProperty(circularReferenceProp2);
            // Two-step cycle: CircularReferenceProp1 refers to CircularReferenceProp2, which
            // refers back, so the sequence has three entries, starting and ending with
            // CircularReferenceProp1.
            Assert.Throws<ArgumentException>(delegate { rootCtx.GetValue(circularReferenceProp1.Name); }, GetCircularReferenceMessage(new string[] { "Root:CircularReferenceProp1", "Root:CircularReferenceProp2", "Root:CircularReferenceProp1" }));
        }

        /// <summary>
        /// Builds the intended circular-reference text. The separator (a newline, a tab and '- ')
        /// is placed before the entries and also passed to ToDelimitedString as the delimiter
        /// between them.
        /// </summary>
        public static string GetCircularReferenceMessage(IEnumerable<string> sequence)
        {
            string enter = Environment.NewLine + "\t- ";            
            return string.Format("A circular property reference was detected! The properties evaluation sequence was:{0}{1}", enter, sequence.ToDelimitedString(enter));
        }

        /// <summary>
        /// Covers GetContext. Unlike the other methods, it checks its locator argument before the
        /// context's own name: the first two asserts run on a nameless context yet report
        /// ctxLocator.
        /// </summary>
        [Test]
        public void NavigateToContext()
        {
            PropertyContext dummyCtx = new PropertyContext();
            ExceptionAssert.AssertNullArgumentException("ctxLocator", delegate
            {
                dummyCtx.GetContext((string)null);
            });

            ExceptionAssert.AssertEmptyStringArgumentException("ctxLocator", delegate
            {
                dummyCtx.GetContext(string.Empty);
            });

            // With a non-empty locator, the missing context name is reported next.
            ExceptionAssert.AssertNullReferenceException("context instance name", delegate
            {
                dummyCtx.GetContext("Locator");
            });

            dummyCtx.Name = string.Empty;
            ExceptionAssert.AssertEmptyStringException("context instance name", delegate
            {
                dummyCtx.GetContext("Locator");
            });

            dummyCtx.Name = "Root";
            // dummyCtx served only the argument checks. Navigation uses the deserialized tree plus
            // Child1, which is added in code.
            PropertyContext rootCtx = PropertyContext.Deserialize(SAMPLE_FILE_PATH);

            string errorTestMessage = "Should return null if any of the locator segments is invalid.";
            PropertyContext child1 = new PropertyContext("Child1");
            rootCtx.AddChildContext(child1);
            // Log returns null for a missing child, grandchild or relationship, and for a climb
            // past the top, since the deserialized Root has no parent.
            Assert.IsNull(rootCtx.GetContext(@"\InvalidChild", PropertyNotFoundAction.Log), errorTestMessage);
            Assert.IsNull(rootCtx.GetContext(@"\Child\InvalidGrandChild", PropertyNotFoundAction.Log), errorTestMessage);
            Assert.IsNull(rootCtx.GetContext(@"\Child>InvalidRelated", PropertyNotFoundAction.Log), errorTestMessage);
            Assert.IsNull(rootCtx.GetContext(@"\Child^^", PropertyNotFoundAction.Log), errorTestMessage);
            
            // With no action, or with ThrowError, the same misses throw ArgumentException.
            Assert.Throws<ArgumentException>(delegate { rootCtx.GetContext(@"\InvalidChild"); }, GetCouldNotFindContextMsg(@"\InvalidChild"));
            Assert.Throws<ArgumentException>(delegate { rootCtx.GetContext(@"\Child\InvalidGrandChild"); }, GetCouldNotFindContextMsg(@"\Child\InvalidGrandChild"));
            Assert.Throws<ArgumentException>(delegate { rootCtx.GetContext(@"\InvalidChild", PropertyNotFoundAction.ThrowError); }, GetCouldNotFindContextMsg(@"\InvalidChild"));
            Assert.Throws<ArgumentException>(delegate { rootCtx.GetContext(@"\Child\InvalidGrandChild", PropertyNotFoundAction.ThrowError); }, GetCouldNotFindContextMsg(@"\Child\InvalidGrandChild"));
            // A locator that is just the context's own name returns that context. The name can
            // also prefix a path, so 'Root\Child1' resolves like '\Child1'.
            Assert.AreSame(rootCtx, rootCtx.GetContext(rootCtx.Name, PropertyNotFoundAction.ThrowError));
            Assert.AreSame(child1, rootCtx.GetContext(@"\Child1", PropertyNotFoundAction.ThrowError));
            Assert.AreSame(child1, rootCtx.GetContext(string.Format(@"{0}\Child1", rootCtx.Name), PropertyNotFoundAction.ThrowError));
            // '^' from Child1 reaches Root, and 'InvalidCtx' matches nothing there, so Log returns
            // null.
            Assert.IsNull(rootCtx.GetContext(@"\Child1^InvalidCtx", PropertyNotFoundAction.Log), errorTestMessage);
            // A leading name that matches neither this context nor an included one fails, and
            // DoNothing turns that into null.
            Assert.IsNull(rootCtx.GetValue(@"InvalidCtx\Child1:Prop1", PropertyNotFoundAction.DoNothing), errorTestMessage);

            PropertyContext includedCtx = new PropertyContext("IncludedCtx");
            child1.AddContextToIncludedList(includedCtx);
            // A space moves from Child1 into a context in its included list.
            Assert.AreSame(includedCtx, rootCtx.GetContext(@"\Child1 IncludedCtx", PropertyNotFoundAction.ThrowError));
            
            string dummyAlias = "!CtxAlias1";
            // '!' followed by an alias resolves to the context carrying it. The lookup fails
            // before Root has the alias CtxAlias1 and returns Root after.
            Assert.Throws<ArgumentException>(delegate { rootCtx.GetContext(dummyAlias, PropertyNotFoundAction.ThrowError); }, GetCouldNotFindContextMsg(dummyAlias));
            rootCtx.Alias = "CtxAlias1";
            Assert.AreSame(rootCtx, rootCtx.GetContext(dummyAlias, PropertyNotFoundAction.ThrowError));

            dummyAlias = "!CtxAlias2";
            // Substring(1) drops the leading '!' because Alias holds the bare name. Replacing the
            // alias makes the old one fail to resolve at once.
            rootCtx.Alias = dummyAlias.Substring(1);
            Assert.Throws<ArgumentException>(delegate { rootCtx.GetContext("!CtxAlias1", PropertyNotFoundAction.ThrowError); }, GetCouldNotFindContextMsg("!CtxAlias1"));
            Assert.AreSame(rootCtx, rootCtx.GetContext(dummyAlias, PropertyNotFoundAction.ThrowError));
        }
        
        /// <summary>
        /// Intended text for a duplicate override key, used as an NUnit failure message in
        /// AddPropertyOverride.
        /// </summary>
        public static string GetPropertyOverrideAlreadyAddedMsg(string overFullName)
        {
            return string.Format("The property override \"{0}\" was already added!", overFullName);
        }
        
        /// <summary>
        /// Intended text for a missing included context, used in the include tests and the helper
        /// that asserts absence.
        /// </summary>
        public static string GetCouldNotFindIncludedContextMsg(string ctxName)
        {
            return string.Format("The included context \"{0}\" was not found!", ctxName);
        }
        
        /// <summary>
        /// Intended text for a locator that GetContext cannot resolve.
        /// </summary>
        public static string GetCouldNotFindContextMsg(string locator)
        {
            return string.Format("The context \"{0}\" was not found!", locator);
        }

        /// <summary>
        /// Intended text for an unresolved property locator. In GetValue it is also handed to
        /// AssertContainsLoggedMessages for the Error entries.
        /// </summary>
        public static string GetCouldNotFindPropertyMsg(string locator)
        {
            return string.Format(@"Could not find any property with the locator ""{0}""!", locator);
        }
        
        /// <summary>
        /// Covers GetFullName. The full name is the chain of names from the topmost ancestor down,
        /// joined by backslashes, and with no parent it is the bare name. rootCtx is attached under
        /// a context named TopMost, so its full name becomes 'TopMost\Root'.
        /// </summary>
        [Test]
        public void GetFullName()
        {
            PropertyContext rootCtx = new PropertyContext();
            ExceptionAssert.AssertNullReferenceException("context instance name", delegate
            {
                // Computing a full name needs a non-null, non-empty name.
                rootCtx.GetFullName();
            });

            rootCtx.Name = string.Empty;
            ExceptionAssert.AssertEmptyStringException("context instance name", delegate
            {
                rootCtx.GetFullName();
            });

            rootCtx.Name = "Root";
            string errorMsg = "If its not in a hierarchy, it should return just it's name";
            Assert.AreEqual("Root", rootCtx.GetFullName(), errorMsg);
            
            PropertyContext childCtx = new PropertyContext();
            childCtx.Name = "TopMost";
            childCtx.AddChildContext(rootCtx);

            string hierarchyErrorMsg = "If its a hierarchy, it should return the name of all the contexts separated by a dot ('.'), starting from the top.";
            // The expected strings join names with a backslash.
            Assert.AreEqual(@"TopMost\Root", rootCtx.GetFullName(), hierarchyErrorMsg);
            
            PropertyContext subChildCtx = new PropertyContext();
            subChildCtx.Name = "Child";
            rootCtx.AddChildContext(subChildCtx);
            Assert.AreEqual(@"TopMost\Root\Child", subChildCtx.GetFullName(), hierarchyErrorMsg);

            PropertyContext subSubChildCtx = new PropertyContext();
            subSubChildCtx.Name = "GrandChild";
            subChildCtx.AddChildContext(subSubChildCtx);
            Assert.AreEqual(@"TopMost\Root\Child\GrandChild", subSubChildCtx.GetFullName(), hierarchyErrorMsg);

            // Detaching Child drops the 'TopMost\Root' prefix from both Child and GrandChild,
            // since the path follows the current parent links.
            rootCtx.RemoveChildContext(subChildCtx.Name);
            Assert.AreEqual(@"Child", subChildCtx.GetFullName(), errorMsg);
            Assert.AreEqual(@"Child\GrandChild", subSubChildCtx.GetFullName(), hierarchyErrorMsg);
        }
                
        /// <summary>
        /// Covers Deserialize. Null or empty paths are argument errors and a missing file gives
        /// FileNotFoundException. The rest checks that RootCtx.xml loads names, properties, groups,
        /// child contexts and overrides.
        /// </summary>
        [Test]
        public void Deserialize()
        {
            ExceptionAssert.AssertNullArgumentException("filePath", delegate
            {
                PropertyContext.Deserialize(null);
            });

            ExceptionAssert.AssertEmptyStringArgumentException("filePath", delegate
            {
                PropertyContext.Deserialize(string.Empty);
            });
            
            // The type, not the text, is what Assert.Throws checks; the string is its failure
            // message.
            Assert.Throws<FileNotFoundException>(delegate
            {
                PropertyContext.Deserialize("Unexistent.file");
            }, "The \"Unexistent.file\" PropertyContext instance file was not found!");
            
            // Testing deserialization
            PropertyContext rootCtx = PropertyContext.Deserialize(SAMPLE_FILE_PATH);
            Assert.IsNotNull(rootCtx, "File should have been deserialized");
            
            string expectedName = "Root";
            Assert.AreEqual(expectedName, rootCtx.Name);

            string errorMsg = "Properties should have been deserialized";
            // Counts include the 'Name' property, so Root's four are Name, Prop1, Group1 and
            // NonCachedProperty.
            Assert.AreEqual(4, rootCtx.GetPropertiesCount(), errorMsg);
            AssertContainsNameProperty(rootCtx);
            // The XML can switch Cache off for a property; ParseValue shows what that flag
            // controls.
            Assert.IsFalse(rootCtx.GetProperty("NonCachedProperty").Cache);
            Assert.AreEqual(2, rootCtx.GetChildContextsCount());
            Assert.AreEqual(0, rootCtx.GetPropertiesOverridesCount());

            // GetValue returns an IProperty, the same type that the Name check reads.
            IProperty prop1 = rootCtx.GetValue("Prop1");
            string propertyDeserialization = "Property should have been deserialized";
            Assert.AreEqual(_valueFromProp1AtRoot, prop1.Value, propertyDeserialization);

            Property group1 = rootCtx.GetProperty("Group1");
            propertyDeserialization = "Property should have been deserialized";
            Assert.IsNotNull(group1, propertyDeserialization);
            Property group1Prop1 = group1.GetProperty("Prop1");
            Assert.IsNotNull(group1Prop1);
            Assert.AreEqual(_valueFromGroup1Prop1AtRoot, group1Prop1.Value);
            
            PropertyContext childCtx = rootCtx.GetChildContext("Child"); 
            // Three properties: Name, Prop1 and Group1. Group1 itself holds Prop1 and a nested
            // Group1, hence its count of two.
            Assert.AreEqual(3, childCtx.GetPropertiesCount(), propertyDeserialization);
            AssertContainsNameProperty(childCtx);
            Property child1 = childCtx.GetProperty("Prop1");
            Assert.AreEqual(_valueFromProp1AtChild, child1.Value, propertyDeserialization);
            
            Property child1Group1 = childCtx.GetProperty("Group1");
            Assert.AreEqual(2, child1Group1.GetPropertiesCount(), propertyDeserialization);            
            Property child1G1P1= child1Group1.GetProperty("Prop1");
            Assert.AreEqual("ValueFromProp1AtGroup1AtChild" , child1G1P1.Value, propertyDeserialization);
            
            Property child1G1G1 = child1Group1.GetProperty("Group1");
            Assert.AreEqual(1, child1G1G1.GetPropertiesCount(), propertyDeserialization);            
            Property child1G1P1L1= child1G1G1.GetProperty("Prop1");
            Assert.AreEqual("ValueFromProp1AtGroup1AtGroup1AtChild" , child1G1P1L1.Value, propertyDeserialization);

            // Testing the overrides
            Assert.AreEqual(1, childCtx.GetPropertiesOverridesCount());
            // Override keys take the form ContextName:PropertyName, with a dotted path for nested
            // properties, as in GrandChild's 'Root:Group1.Prop1'.
            PropertyOverride propOver = childCtx.GetPropertyOverride("Root:Prop1");
            Assert.IsNotNull(propOver);
            Assert.AreEqual(_overrideForRootProp1AtChild, propOver.Value);

            PropertyContext grandChildCtx = childCtx.GetChildContext("GrandChild");
            // This count of three is taken straight from the XML.
            Assert.AreEqual(3, grandChildCtx.GetPropertiesCount(), propertyDeserialization);
            Property grandChildProp1 = grandChildCtx.GetProperty("Prop1");
            Assert.AreEqual(_valueFromProp1AtGrandChild, grandChildProp1.Value, propertyDeserialization);

            Property grandChild1Group1 = grandChildCtx.GetProperty("Group1");
            Assert.AreEqual(1, grandChild1Group1.GetPropertiesCount(), propertyDeserialization);
            Property grandChild1G1P1 = grandChild1Group1.GetProperty("Prop1");
            Assert.AreEqual("ValueFromProp1AtGroup1AtGrandChild", grandChild1G1P1.Value, propertyDeserialization);

            // Testing the overrides
            Assert.AreEqual(1, grandChildCtx.GetPropertiesOverridesCount());
            PropertyOverride grandChildPropOver = grandChildCtx.GetPropertyOverride("Root:Group1.Prop1");
            Assert.IsNotNull(grandChildPropOver);
            Assert.AreEqual("OverrideForRootGroup1Prop1AtGrandChild", grandChildPropOver.Value);

            PropertyContext childCtx2 = rootCtx.GetChildContext("Child2");
            // Child2 has two properties: Name and Prop1.
            Assert.AreEqual(2, childCtx2.GetPropertiesCount(), propertyDeserialization);
            AssertContainsNameProperty(childCtx2);
            Assert.AreEqual(_valueFromProp1AtChild2, childCtx2.GetProperty("Prop1").Value, propertyDeserialization);

            Assert.AreEqual(0, childCtx2.GetPropertiesOverridesCount());

            PropertyContext grandChildCtx2 = childCtx2.GetChildContext("GrandChild");
            // Only the Name property exists here, so a context with no properties in the XML still
            // gets it.
            Assert.AreEqual(1, grandChildCtx2.GetPropertiesCount(), propertyDeserialization);
            AssertContainsNameProperty(grandChildCtx2);
        }

        /// <summary>
        /// Asserts that a context exposes a property named PropertyContext.NAME_PROP whose value
        /// equals its Name. It is applied to Root, Child, Child2 and the second GrandChild.
        /// </summary>
        private void AssertContainsNameProperty(PropertyContext childCtx2)
        {
            string nameErrorMsg = @"The context should have a property named ""Name"" and should have its value equal to the context Name!";
            IProperty nameProp = childCtx2.GetProperty(PropertyContext.NAME_PROP);
            Assert.IsNotNull(nameProp, nameErrorMsg);
            Assert.AreEqual(childCtx2.Name, nameProp.Value, nameErrorMsg);
        }

        /// <summary>
        /// Covers ParseValue, where '${...}' references in a value are replaced by the referenced
        /// values, including several references joined by literal commas. The second half shows
        /// caching: a cached property keeps its first parsed result after the referenced value
        /// changes, and with Cache set to false each ParseValue call reads it again.
        /// </summary>
        [Test]
        public void ParseValue()
        {
            // ParsedValue, not Value, holds the text after references are replaced.
            PropertyContext ctx = PropertyContext.Deserialize(@"./TestFiles/ParsePropertyValue.xml");
            Assert.AreEqual("Value1AtRoot", ctx.GetValue("ReferenceToHardCodedValue").ParsedValue);
            Assert.AreEqual(string.Format("{0},{1},{2},{3}", "Value1AtRoot", "Value1AtRootGroup1", "Value2AtRootGroup1", "Value2AtRoot"), ctx.GetValue("ModeThanOneReferenceToHardCodedValue").ParsedValue);
            Assert.AreEqual("Value1AtChild2GrandChild", ctx.GetValue(@"\Child1:ReferenceToHardCodedValue").ParsedValue);
            Assert.AreEqual("Value1AtChild2", ctx.GetValue(@"\Child1\GrandChild:ReferenceToHardCodedValue").ParsedValue);
            Assert.AreEqual("Value1AtRoot", ctx.GetValue("Reference1").ParsedValue);
            Assert.AreEqual("Value1AtRoot", ctx.GetValue("Reference2").ParsedValue);
            Assert.AreEqual("Value1AtRoot", ctx.GetValue("Reference3").ParsedValue);

            Property otherProp = new Property()
            {
                Name = "OtherProp",
                Value = "Value1"
            };

            Property nonCachedProp = new Property()
            {
                Name = "NonCachedProp",
                Value = "${" + otherProp.Name + "}"
            };

            ctx.AddProperty(otherProp);
            ctx.AddProperty(nonCachedProp);

            // Worked sequence: the first parse gives Value1. OtherProp becomes Value2, but the
            // cached result stays Value1. With Cache off the parse yields Value2, and after
            // OtherProp becomes Value3 it yields Value3.
            ctx.ParseValue(nonCachedProp);
            Assert.AreEqual("Value1", nonCachedProp.ParsedValue);
            otherProp.Value = "Value2";
            ctx.ParseValue(nonCachedProp);
            Assert.AreEqual("Value1", nonCachedProp.ParsedValue);
            nonCachedProp.Cache = false;
            ctx.ParseValue(nonCachedProp);
            Assert.AreEqual("Value2", nonCachedProp.ParsedValue);
            otherProp.Value = "Value3";
            ctx.ParseValue(nonCachedProp);
            Assert.AreEqual("Value3", nonCachedProp.ParsedValue);

            Property twiceReferenceProp = new Property()
            {
                Name = "TwiceReferenceProp",
                Value = "${" + nonCachedProp.Name + "},${" + nonCachedProp.Name + "}"
            };

            ctx.AddProperty(twiceReferenceProp);
            // Both references in one value resolve, giving 'Value3,Value3'. Referring to the same
            // property twice is not treated as circular.
            Assert.AreEqual("Value3,Value3", ctx.GetValue(twiceReferenceProp.Name).ParsedValue);

            // ParseValue also accepts a raw string. An alias reference in it fails until the
            // context carries that alias.
            Assert.Throws<ArgumentException>(delegate { ctx.ParseValue(@"${!Alias:OtherProp}"); }, GetCouldNotFindPropertyMsg(@"!Alias:OtherProp"));
            ctx.Alias = "Alias";
            Assert.AreEqual("Value3", ctx.ParseValue(@"${!Alias:OtherProp}"));
        }
                
        /// <summary>
        /// Covers bracketed selectors. A part in brackets is evaluated first, and its result
        /// becomes a name in the reference. With Selector = 'Prop1', '${[Selector]}' reads Prop1
        /// and returns Value1; changing Selector to 'Prop2' yields Value2.
        /// </summary>
        [Test]
        public void ParseValue_ValidPropertyReferenceInsidePropertyReference_ReturnsReferencedProperty()
        {
            PropertyContext ctx = new PropertyContext("Ctx");
            ctx.AddProperty(new Property()
            {
                Name = "Prop1",
                Value = "Value1"
            });
            ctx.AddProperty(new Property()
            {
                Name = "Prop2",
                Value = "Value2"
            });
            ctx.AddProperty(new Property()
            {
                Name = "Selector",
                Value = "Prop1"
            });
            
            Assert.AreEqual("Value1", ctx.ParseValue(@"${[Selector]}"), "Should parse the selector value before parsing the referenced property value");
            ctx.GetProperty("Selector").Value = "Prop2";
            Assert.AreEqual("Value2", ctx.ParseValue(@"${[Selector]}"), "Should parse the selector value before parsing the referenced property value");

            Property groupProp = new Property()
            {
                Name = "Group"
            };

            ctx.AddProperty(groupProp);
            Property childProp = new Property()
            {
                Name = "Child",
                Value = "Prop1"
            };

            groupProp.AddProperty(childProp);
            // Group.Child holds 'Prop1', so the bracket resolves to Prop1 and the outer reference
            // to Value1.
            Assert.AreEqual("Value1", ctx.ParseValue(@"${[Group.Child]}"), "Should parse the selector value before parsing the referenced property value");

            Property grandChildProp = new Property()
            {
                Name = "GrandChild",
                Value = "Prop2"
            };

            childProp.AddProperty(grandChildProp);
            // With a deeper path, Group.Child.GrandChild holds 'Prop2', giving Value2.
            Assert.AreEqual("Value2", ctx.ParseValue(@"${[Group.Child.GrandChild]}"), "Should parse the selector value before parsing the referenced property value");

			Property childSelectorProp = new Property()
			{
				Name = "ChildSelector",
				Value = "Child"
			};
			
			ctx.AddProperty(childSelectorProp);
            // Only the middle segment is bracketed. ChildSelector gives 'Child', the reference
            // becomes Group.Child, and its value 'Prop1' is returned as it is.
            Assert.AreEqual("Prop1", ctx.ParseValue(@"${Group.[ChildSelector]}"), "Should parse the selector value before parsing the referenced property value");
        }
        
        [Test]
        public void GetChildContextsNames()
        {
            PropertyContext rootCtx = new PropertyContext("Root");
            PropertyContext childCtx1 = new PropertyContext("Child1");
            PropertyContext childCtx2 = new PropertyContext("Child2");
            // Null, not an empty string, when there are no children. Otherwise the names are
            // joined by commas, in the order shown.
            Assert.IsNull(rootCtx.GetChildContextsNames());
            rootCtx.AddChildContext(childCtx1);
            Assert.AreEqual("Child1", rootCtx.GetChildContextsNames());
            rootCtx.AddChildContext(childCtx2);
            Assert.AreEqual("Child1,Child2", rootCtx.GetChildContextsNames());
            rootCtx.RemoveChildContext(childCtx1.Name);
            Assert.AreEqual("Child2", rootCtx.GetChildContextsNames());
        }
        
        [Test]
        public void GetChildContextsFullNames()
        {
            PropertyContext rootCtx = new PropertyContext("Root");
            PropertyContext childCtx1 = new PropertyContext("Child1");
            PropertyContext childCtx2 = new PropertyContext("Child2");
            // Same as the names test but with full names, for example 'Root\Child1,Root\Child2'.
            Assert.IsNull(rootCtx.GetChildContextsFullNames());
            rootCtx.AddChildContext(childCtx1);
            Assert.AreEqual(@"Root\Child1", rootCtx.GetChildContextsFullNames());
            rootCtx.AddChildContext(childCtx2);
            Assert.AreEqual(@"Root\Child1,Root\Child2", rootCtx.GetChildContextsFullNames());
            rootCtx.RemoveChildContext(childCtx1.Name);
            Assert.AreEqual(@"Root\Child2", rootCtx.GetChildContextsFullNames());
        }

        /// <summary>
        /// Checks that lookup by name returns the same instance and that HasIncludedContext agrees.
        /// </summary>
        public void AssertContainsIncludedContext(PropertyContext ctx, PropertyContext includedCtx)
        {
            Assert.AreSame(includedCtx, ctx.GetIncludedContext(includedCtx.Name), "The instance included should be the same as the expected");
            AssertContainsIncludedContext(ctx, includedCtx.Name);
        }

        /// <summary>
        /// Absence means GetIncludedContext throws and HasIncludedContext returns false.
        /// </summary>
        public void AssertDoesNotContainsIncludedContext(PropertyContext ctx, PropertyContext includedCtx)
        {
            AssertDoesNotContainsIncludedContext(ctx, includedCtx.Name);
        }

        public void AssertDoesNotContainsIncludedContext(PropertyContext ctx, string includedCtxName)
        {
            Assert.Throws<ArgumentException>(delegate { ctx.GetIncludedContext(includedCtxName); }, GetCouldNotFindIncludedContextMsg(includedCtxName));
            Assert.IsFalse(ctx.HasIncludedContext(includedCtxName), string.Format(@"Context ""{0}"" should not contains the context ""{1}""!", ctx.GetFullName(), includedCtxName));
        }
        
        /// <summary>
        /// The failure message includes the context's full name, so the context must be named when
        /// this runs.
        /// </summary>
        public void AssertContainsIncludedContext(PropertyContext ctx, string includedCtxName)
        {
            Assert.IsTrue(ctx.HasIncludedContext(includedCtxName), string.Format(@"Context ""{0}"" should contains the included context ""{1}""!", ctx.GetFullName(), includedCtxName));
        }
	}
}
