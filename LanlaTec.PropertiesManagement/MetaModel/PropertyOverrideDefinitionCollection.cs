using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace LanlaTec.PropertiesManagement.MetaModel
{
	[XmlType(Namespace = "http://schemas.example/propertiesManagement")]
	[GeneratedCode("Xsd2Code", "3.0.0.0")]
	[XmlRoot(Namespace = "http://schemas.example/propertiesManagement", IsNullable = true)]
	public class PropertyOverrideDefinitionCollection : PropertyOverrideDefinitionCollectionGenerated
	{
	}
}
