using System.CodeDom.Compiler;
using System.Xml.Serialization;


namespace LanlaTec.PropertiesManagement.MetaModel
{
    [GeneratedCodeAttribute("Xsd2Code", "3.0.0.0")]
    [XmlRootAttribute(Namespace = "http://lanlatec.codeplex.com/propertiesManagement", IsNullable = false)]
    [XmlType(Namespace = "http://lanlatec.codeplex.com/propertiesManagement")]
    public enum OverrideFileMode
    {
        AppendProperties,

        RemoveExistingProperties
    }
}
