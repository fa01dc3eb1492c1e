using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace LanlaTec.PropertiesManagement.MetaModel
{
	[GeneratedCode("Xsd2Code", "3.0.0.0")]
	[XmlRoot(Namespace = "http://schemas.example/propertiesManagement", IsNullable = true)]
	[XmlType(Namespace = "http://schemas.example/propertiesManagement")]
	public class PropertyContextDefinitionCollection : PropertyContextDefinitionCollectionGenerated
	{
	}
}
