using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace LanlaTec.PropertiesManagement.MetaModel
{
	[XmlType(TypeName = "PropertyDefinitionCollection", Namespace = "http://schemas.example/propertiesManagement")]
	[XmlRoot("PropertyDefinitionCollection", Namespace = "http://schemas.example/propertiesManagement", IsNullable = true)]
	[GeneratedCode("Xsd2Code", "3.0.0.0")]
	public class PropertyDefinitionCollection1 : PropertyDefinitionCollection1Generated
	{
	}
}
