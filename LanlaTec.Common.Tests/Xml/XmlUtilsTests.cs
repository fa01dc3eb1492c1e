/*
 * Unit tests for XmlUtils covering three methods. LookForNodes is tested with a default namespace,
 * without one, and when nothing matches. GetFullPath is tested for a document, an element and an
 * attribute. Clone is tested deep and shallow into another document.
 */
using System.Xml;
using LanlaTec.Xml;
using NUnit.Framework;

namespace LanlaTec.Xml.Tests
{
  [TestFixture]
  public class XmlUtilsTests
  {
    private static XmlDocument Load(string xml)
    {
      var doc=new XmlDocument();
      doc.LoadXml(xml);
      return doc;
    }

    [Test]
    public void LookForNodes()
    {
      // Default namespace: each step of the XPath is prefixed with it
      var doc=Load(@"<root xmlns=""urn:test""><item id=""1"" /><item id=""2"" /><other /></root>");
      // root and both items sit in the urn:test default namespace, yet the unprefixed path is
      // expected to find both items and skip other.
      var nodes=XmlUtils.LookForNodes(doc, "/root/item", true);
      Assert.AreEqual(2, nodes.Count);
      Assert.AreEqual("2", ((XmlElement)nodes[1]).GetAttribute("id"));

      // No namespace
      doc=Load(@"<root><item id=""1"" /><other /></root>");
      Assert.AreEqual(1, XmlUtils.LookForNodes(doc.DocumentElement, "item", true).Count);

      // Nothing matches
      Assert.IsNull(XmlUtils.LookForNodes(doc, "/root/missing", false));
      // The third argument picks the no-match behaviour: false gives null, and true throws an
      // XmlException whose message equals GetXPathDidNotFindNodesExMessage for the same path.
      var ex=Assert.Throws<XmlException>(() => XmlUtils.LookForNodes(doc, "/root/missing", true));
      Assert.AreEqual(XmlUtils.GetXPathDidNotFindNodesExMessage("/root/missing"), ex.Message);
    }

    [Test]
    public void GetFullPath()
    {
      var doc=Load(@"<root><a /><b /> text <b x=""1"" /></root>");
      // Index 3 is the second b: the children are a (0), b (1), the text node (2) and b (3).
      var b=(XmlElement)doc.DocumentElement.ChildNodes[3];

      Assert.AreEqual("/", XmlUtils.GetFullPath(doc));
      // The position counts only same-named siblings, so the text node is ignored and the second b
      // gets [2]. The next line checks that the path selects that same element again.
      Assert.AreEqual("/root/b[2]", XmlUtils.GetFullPath(b));
      Assert.AreSame(b, doc.SelectSingleNode(XmlUtils.GetFullPath(b)));
      Assert.AreEqual("/root/b[2]/@x", XmlUtils.GetFullPath(b.GetAttributeNode("x")));
    }

    [Test]
    public void Clone()
    {
      var source=Load(@"<root><item a=""1"" b=""2""><child>text</child><!--note--></item></root>");
      var target=Load(@"<target xmlns=""urn:target"" />");

      // The expected output below shows item without xmlns="", so the clone is expected to take
      // the target's default namespace while keeping its attributes, child and comment.
      var clone=XmlUtils.Clone(target, source.DocumentElement.FirstChild, true);
      target.DocumentElement.AppendChild(clone);

      Assert.AreSame(target, clone.OwnerDocument);
      Assert.AreEqual(@"<target xmlns=""urn:target""><item a=""1"" b=""2""><child>text</child><!--note--></item></target>", target.OuterXml);

      // Not deep: the attributes only
      var shallow=XmlUtils.Clone(target, source.DocumentElement.FirstChild, false);
      Assert.AreEqual(2, shallow.Attributes.Count);
      Assert.IsFalse(shallow.HasChildNodes);
    }
  }
}
