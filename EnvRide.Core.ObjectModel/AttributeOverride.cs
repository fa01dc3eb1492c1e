/*
 * Changes one attribute on each element that the inherited XPath selects, by replacing its value,
 * adding it, or removing it. The base class finds the elements and calls Process once per element.
 * The properties marked as XML attributes carry the settings when XmlSerializer reads an override,
 * and the mode chooses which of the three edits Process makes.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace EnvRide.Core.ObjectModel
{
    public enum AttributeOverrideMode
    {
        ReplaceValue,
        AppendAttribute,
        RemoveAttribute
    }
    

    [Serializable]
    public class AttributeOverride : Override
    {
        private string _attributeName;
        private string _newValue;
        /// <summary>
        /// An unset mode is 0, which is ReplaceValue.
        /// </summary>
        private AttributeOverrideMode _overrideMode;

        [XmlAttribute("attributeName")]
        public string AttributeName
        {
            get { return _attributeName; }
            set { _attributeName = value; }
        }

        [XmlAttribute("newValue")]
        public string NewValue
        {
            get { return _newValue; }
            set { _newValue = value; }
        }

        [XmlAttribute("overrideMode")]
        public AttributeOverrideMode OverrideMode
        {
            get { return _overrideMode; }
            set { _overrideMode = value; }
        }

        protected override void Process(XmlDocument configFile, XmlElement elem)
        {
            if (configFile == null)
                throw new ArgumentNullException("configFile");

            if (elem == null)
                throw new ArgumentNullException("elem");

            // Every mode needs a name, so it is checked before the switch.
            if (string.IsNullOrEmpty(AttributeName))
                throw new InvalidOperationException("Must specify the attribute's name!");

            switch (OverrideMode)
            {
                case AttributeOverrideMode.ReplaceValue :
                    // ReplaceValue only edits an attribute that already exists; it throws instead
                    // of creating one.
                    var xmlAttribute = elem.GetAttributeNode(AttributeName);
                    
                    if (xmlAttribute == null)
                        throw new XmlException(string.Format("Argument named \"{0}\" was not found!", AttributeName));

                    xmlAttribute.Value = this.NewValue;
                    break;
                
                case AttributeOverrideMode.AppendAttribute :
                    var newAttribute = configFile.CreateAttribute(this.AttributeName);
                    newAttribute.Value = this.NewValue;

                    // If the element already has an attribute with this name, the collection's
                    // Append drops the old one and puts the new one last.
                    elem.Attributes.Append(newAttribute);
                    break;
                
                case AttributeOverrideMode.RemoveAttribute :
                    // Removing an attribute that is absent is not an error.
                    elem.RemoveAttribute(this.AttributeName);
                    break;

                default:
                    //nothing to do
                    break;

            }
        }
    }
}
