/*
 * Edits whole elements that the inherited XPath selects. It can append parsed XML as children,
 * remove one child found by a second XPath, remove the element itself, or replace it with parsed
 * XML. NewXml is parsed into a document fragment owned by the target document, so its nodes can be
 * inserted there. The class does its own XML serialization: it reads the settings from attributes
 * and keeps the element's inner markup as the raw NewXml string.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace EnvRide.Core.ObjectModel
{
    [Serializable]
    public enum ElementOverrideMode
    {
        ReplaceElement,
        AppendChild,
        RemoveChild,
        RemoveElement
    }
    

    public class ElementOverride : Override, IXmlSerializable
    {
        private string _childElementXpath;
        private string _newXml;
        private ElementOverrideMode _overrideMode;

        public string ChildElementXpath
        {
            get { return _childElementXpath; }
            set { _childElementXpath = value; }
        }

        public ElementOverrideMode OverrideMode
        {
            get { return _overrideMode; }
            set { _overrideMode = value; }
        }

        public string NewXml
        {
            get { return _newXml; }
            set { _newXml = value;
            }
        }

        protected override void Process(XmlDocument configFile, XmlElement elem)
        {
            if (elem == null)
                throw new ArgumentNullException("elem");

            switch (OverrideMode)
            {
                case ElementOverrideMode.AppendChild:
                    // Appending a fragment adds each of its top-level nodes, so NewXml may hold
                    // several sibling elements.
                    var childFragment = CreateFragmentFromNewXml(configFile);
                    elem.AppendChild(childFragment);
                    break;
                
                case ElementOverrideMode.RemoveChild:
                    if (string.IsNullOrEmpty(ChildElementXpath))
                        throw new ArgumentNullException("The element's child's name wasnt specified!");

                    // The child XPath is evaluated relative to the target element and uses the
                    // same prefix mapping as the outer XPath.
                    elem.RemoveChild(elem.SelectSingleNode(ChildElementXpath, CreateNamespaceManager(configFile)));
                    break;

                case ElementOverrideMode.RemoveElement:
                    elem.ParentNode.RemoveChild(elem);
                    break;

                case ElementOverrideMode.ReplaceElement:
                    var replaceFragment = CreateFragmentFromNewXml(configFile);

                    var parentNode = elem.ParentNode;
                    // Inserting after the element and then removing it leaves the new nodes where
                    // the old element was.
                    parentNode.InsertAfter(replaceFragment, elem);
                    parentNode.RemoveChild(elem);
                    break;
            }
        }

        private XmlDocumentFragment CreateFragmentFromNewXml(XmlDocument configFile)
        {
            if (this.NewXml == null)
                throw new ArgumentNullException("The new element Xml wasn't specified!");

            XmlDocumentFragment childFragment = configFile.CreateDocumentFragment();
            // Setting InnerXml parses the markup in the target document's context, and malformed
            // markup throws an XmlException here.
            childFragment.InnerXml = NewXml;
            return childFragment;
        }

        #region IXmlSerializable Members
        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            this.Xpath = reader.GetAttribute("xpath");
            this.ChildElementXpath = reader.GetAttribute("childElementXpath");

            var modeValue = reader.GetAttribute("overrideMode");
            if (!string.IsNullOrEmpty(modeValue))
                this.OverrideMode = (ElementOverrideMode)Enum.Parse(typeof(ElementOverrideMode), modeValue);

            // Reading the inner XML also moves the reader past this element, which the serializer
            // needs before it reads the next one.
            NewXml = reader.ReadInnerXml();
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteAttributeString("xpath", Xpath);
            writer.WriteAttributeString("childElementXpath", this.ChildElementXpath);
            writer.WriteAttributeString("overrideMode", OverrideMode.ToString());
            writer.WriteRaw(this.NewXml);
        }
        #endregion
    }
}
