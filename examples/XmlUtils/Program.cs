// Example of LanlaTec.Xml.XmlUtils: prints each node an XPath finds in an XML file, with its full path,
// and the XML of its clone into a new document.
using System;
using System.Xml;
using LanlaTec.Xml;

namespace XmlUtilsExample
{
    public class Program
    {
        public static void Main(string[] args)
        {
            var document = new XmlDocument();
            document.Load(args[0]);

            var nodes = XmlUtils.LookForNodes(document, args[1], false);
            if (nodes == null)
            {
                Console.WriteLine(XmlUtils.GetXPathDidNotFindNodesExMessage(args[1]));
                return;
            }

            foreach (XmlNode node in nodes)
            {
                Console.WriteLine("{0}: {1}", XmlUtils.GetFullPath(node), XmlUtils.Clone(new XmlDocument(), node, true).OuterXml);
            }
        }
    }
}
