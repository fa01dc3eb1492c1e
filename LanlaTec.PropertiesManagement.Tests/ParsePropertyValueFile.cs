/*
 * Holds the path of a test XML file together with the context names and literal values that tests
 * compare against what is read from it.
 */
using System.Xml.Serialization;
using NUnit.Framework;
using LanlaTec.PropertiesManagement;

namespace LanlaTec.PropertiesManagement.Tests
{
    public class ParsePropertyValueFile
    {
        /// <summary>
        /// The relative path is resolved against the working directory of the test run.
        /// </summary>
        public const string FILE_PATH = "./TestFiles/ParsePropertyValue.xml";

        public const string ROOT_CTX_NAME = "Root";
        public const string CHILD1_CTX_NAME = "Child1";
        public const string CHILD1_GRAND_CHILD_CTX_NAME = "GrandChild";
        public const string CHILD2_CTX_NAME = "Child2";

        /// <summary>
        /// This is the same text as the first child's grandchild name, so the name alone does not
        /// single out one context.
        /// </summary>
        public const string _child2GrandChildCtxName = "GrandChild";

        public const string _hardCodedValue1AtRoot = "Value1AtRoot";
        public const string _hardCodedValue2AtRoot = "Value2AtRoot";

        public const string _hardCodedValue1AtRootGroup1 = "Value1AtRootGroup1";
        public const string _hardCodedValue2AtRootGroup1 = "Value2AtRootGroup1";

        public const string _hardCodedValue1AtChild1 = "Value1AtChild1";
        public const string _hardCodedValue1AtChild1GrandChild = "Value1AtChild1GrandChild";

        public const string _hardCodedValue1AtChild2 = "Value1AtChild2";
        public const string _hardCodedValue1AtChild2GrandChild = "Value1AtChild2GrandChild";

    }
}
