/*
 * Tests that a property's full name is built from its chain of parents joined by dots, with a
 * context's name and a colon in front once the root is added to a context. The alias variant swaps
 * in "!" plus the context alias when one is set.
 */
using NUnit.Framework;


namespace LanlaTec.PropertiesManagement.Tests
{
    [TestFixture]
    public class IPropertyExtensionTests
    {
        [Test]
        public void GetFullName()
        {
            Property rootProp = new Property() { Name = "Root" };
            // A property with no parent reports just its own name.
            Assert.AreEqual("Root", rootProp.GetFullName());
            Property childProp = new Property() { Name = "Child" };
            Assert.AreEqual("Child", childProp.GetFullName());
            // Attaching after the child's first call still changes its result, so the name is not
            // fixed when first read.
            rootProp.AddProperty(childProp);
            Assert.AreEqual("Root.Child", childProp.GetFullName());
            Property grandChildProp = new Property() { Name = "GrandChild" };
            Assert.AreEqual("GrandChild", grandChildProp.Name);
            childProp.AddProperty(grandChildProp);
            Assert.AreEqual("Root.Child.GrandChild", grandChildProp.GetFullName());
            PropertyContext ctx = new PropertyContext("Ctx");
            // The context is added above the root last, yet descendants pick it up.
            ctx.AddProperty(rootProp);
            // The context joins with a colon, not a dot, and appears only at the front.
            Assert.AreEqual("Ctx:Root.Child.GrandChild", grandChildProp.GetFullName());
            Assert.AreEqual("Ctx:Root", rootProp.GetFullName());
        }

        [Test]
        public void GetFullNameWithAlias()
        {
            Property rootProp = new Property() { Name = "Root" };
            Assert.AreEqual("Root", rootProp.GetFullNameWithAlias());
            Property childProp = new Property() { Name = "Child" };
            Assert.AreEqual("Child", childProp.GetFullNameWithAlias());
            rootProp.AddProperty(childProp);
            Assert.AreEqual("Root.Child", childProp.GetFullNameWithAlias());
            Property grandChildProp = new Property() { Name = "GrandChild" };
            Assert.AreEqual("GrandChild", grandChildProp.Name);
            childProp.AddProperty(grandChildProp);
            Assert.AreEqual("Root.Child.GrandChild", grandChildProp.GetFullNameWithAlias());
            PropertyContext ctx = new PropertyContext("Ctx");
            ctx.AddProperty(rootProp);
            // With no alias set, the alias form matches the plain full name.
            Assert.AreEqual("Ctx:Root.Child.GrandChild", grandChildProp.GetFullNameWithAlias());
            Assert.AreEqual("Ctx:Root", rootProp.GetFullNameWithAlias());
            ctx.Alias = "Alias";
            // The alias replaces the context name and gains a "!" prefix.
            Assert.AreEqual("!Alias:Root.Child.GrandChild", grandChildProp.GetFullNameWithAlias());
            Assert.AreEqual("!Alias:Root", rootProp.GetFullNameWithAlias());
        }
    }
}
