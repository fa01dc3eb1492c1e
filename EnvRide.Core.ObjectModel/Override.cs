/*
 * Base for configuration edits. The public Process resolves Xpath against the whole document and
 * passes each matched element to the subclass's Process. A namespace manager built from the root
 * element's declarations lets XPath expressions use the document's own prefixes.
 */
using System.Xml;
using System;
using System.Xml.Serialization;

namespace EnvRide.Core.ObjectModel
{
    [Serializable]
    public abstract class Override
    {
        private string _xpath;

        [XmlAttribute("xpath")]
        public string Xpath
        {
            get { return _xpath; }
            set { _xpath = value; }
        }

        public void Process(XmlDocument configFile)
        {
            if (configFile == null)
                throw new ArgumentNullException("configFile");

            if (this.Xpath == null)
                throw new ArgumentNullException("Xpath");

            var elems = configFile.SelectNodes(Xpath, CreateNamespaceManager(configFile));
        
            // An expression that matches nothing counts as an error rather than a no-op.
            if (elems == null || elems.Count == 0)
                throw new XmlException(string.Format("Could not find any nodes matching the expression: {0}!", Xpath));

            foreach (XmlNode elem in elems)
            {
                // The check runs inside the loop, so any matches before a non-element node have
                // already been changed when it throws.
                if (!(elem is XmlElement))
                    throw new XmlException(string.Format("Node \"{0}\" its not an element!", elem.Name));

                this.Process(configFile, (XmlElement)elem);
            }
        }

        protected XmlNamespaceManager CreateNamespaceManager(XmlDocument configFile)
        {
            XmlNamespaceManager manager = new XmlNamespaceManager(configFile.NameTable);

            foreach (XmlAttribute attrib in configFile.DocumentElement.Attributes)
            {
                if (attrib.Name.Contains("xmlns"))
                {
                    string name = null;
                    if (attrib.Name.Contains(":"))
                    {
                        // For xmlns:x the prefix is x. If that prefix is already registered, the
                        // first declaration is kept.
                        name = attrib.Name.Split(':')[1];

                        if (!manager.HasNamespace(name))
                            manager.AddNamespace(name, attrib.Value);
                    }
                    else
                        manager.AddNamespace("def", attrib.Value);
                }
            }

            return manager;
        }

        protected abstract void Process(XmlDocument configFile, XmlElement elem);
    }
}
