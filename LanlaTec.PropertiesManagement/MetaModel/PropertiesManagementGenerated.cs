using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

namespace LanlaTec.PropertiesManagement.MetaModel
{
	[GeneratedCode("Xsd2Code", "3.0.0.0")]
	[XmlType(Namespace = "http://schemas.example/propertiesManagement")]
	[XmlRoot("Context", Namespace = "http://schemas.example/propertiesManagement", IsNullable = false)]
	public class PropertyContextDefinitionGenerated
	{
		private List<PropertyDefinition> propertiesField;
		private List<PropertyOverrideDefinition> overridesField;
		private List<PropertyContextDefinition> childContextsField;
		private string nameField;

		[XmlArrayItem("Property", IsNullable = false)]
		public virtual List<PropertyDefinition> Properties
		{
			get { return propertiesField; }
			set { propertiesField = value; }
		}

		[XmlArrayItem("Override", IsNullable = false)]
		public virtual List<PropertyOverrideDefinition> Overrides
		{
			get { return overridesField; }
			set { overridesField = value; }
		}

		[XmlArrayItem("Context", IsNullable = false)]
		public virtual List<PropertyContextDefinition> ChildContexts
		{
			get { return childContextsField; }
			set { childContextsField = value; }
		}

		[XmlAttribute]
		public virtual string Name
		{
			get { return nameField; }
			set { nameField = value; }
		}
	}

	[GeneratedCode("Xsd2Code", "3.0.0.0")]
	[XmlType(Namespace = "http://schemas.example/propertiesManagement")]
	[XmlRoot(Namespace = "http://schemas.example/propertiesManagement", IsNullable = true)]
	public class PropertyDefinitionGenerated
	{
		private List<PropertyDefinition> propertiesField;
		private string nameField;
		private string valueField;
		private bool cacheField;
		private string descriptionField;
		private OverrideFileMode overrideFileModeField;

		public PropertyDefinitionGenerated()
		{
			cacheField = true;
			overrideFileModeField = OverrideFileMode.AppendProperties;
		}

		[XmlArrayItem("Property", IsNullable = false)]
		public virtual List<PropertyDefinition> Properties
		{
			get { return propertiesField; }
			set { propertiesField = value; }
		}

		[XmlAttribute]
		public virtual string Name
		{
			get { return nameField; }
			set { nameField = value; }
		}

		[XmlAttribute]
		public virtual string Value
		{
			get { return valueField; }
			set { valueField = value; }
		}

		[DefaultValue(true)]
		[XmlAttribute]
		public virtual bool Cache
		{
			get { return cacheField; }
			set { cacheField = value; }
		}

		[XmlAttribute]
		public virtual string Description
		{
			get { return descriptionField; }
			set { descriptionField = value; }
		}

		[XmlAttribute]
		[DefaultValue(OverrideFileMode.AppendProperties)]
		public virtual OverrideFileMode OverrideFileMode
		{
			get { return overrideFileModeField; }
			set { overrideFileModeField = value; }
		}
	}

	[GeneratedCode("Xsd2Code", "3.0.0.0")]
	[XmlType(Namespace = "http://schemas.example/propertiesManagement")]
	[XmlRoot(Namespace = "http://schemas.example/propertiesManagement", IsNullable = true)]
	public class PropertyOverrideDefinitionGenerated
	{
		private string contextNameField;
		private string propertyNameField;
		private string valueField;

		[XmlAttribute]
		public virtual string ContextName
		{
			get { return contextNameField; }
			set { contextNameField = value; }
		}

		[XmlAttribute]
		public virtual string PropertyName
		{
			get { return propertyNameField; }
			set { propertyNameField = value; }
		}

		[XmlAttribute]
		public virtual string Value
		{
			get { return valueField; }
			set { valueField = value; }
		}
	}

	[GeneratedCode("Xsd2Code", "3.0.0.0")]
	[XmlType(Namespace = "http://schemas.example/propertiesManagement")]
	[XmlRoot(Namespace = "http://schemas.example/propertiesManagement", IsNullable = true)]
	public class PropertyContextDefinitionCollectionGenerated
	{
		private List<PropertyContextDefinition> contextField;

		[XmlElement("Context")]
		public virtual List<PropertyContextDefinition> Context
		{
			get { return contextField; }
			set { contextField = value; }
		}
	}

	[GeneratedCode("Xsd2Code", "3.0.0.0")]
	[XmlType(TypeName = "PropertyDefinitionCollection", Namespace = "http://schemas.example/propertiesManagement")]
	[XmlRoot("PropertyDefinitionCollection", Namespace = "http://schemas.example/propertiesManagement", IsNullable = true)]
	public class PropertyDefinitionCollection1Generated
	{
		private List<PropertyDefinition> propertyField;

		[XmlElement("Property")]
		public virtual List<PropertyDefinition> Property
		{
			get { return propertyField; }
			set { propertyField = value; }
		}
	}

	[GeneratedCode("Xsd2Code", "3.0.0.0")]
	[XmlType(Namespace = "http://schemas.example/propertiesManagement")]
	[XmlRoot(Namespace = "http://schemas.example/propertiesManagement", IsNullable = true)]
	public class PropertyOverrideDefinitionCollectionGenerated
	{
		private List<PropertyOverrideDefinition> overrideField;

		[XmlElement("Override")]
		public virtual List<PropertyOverrideDefinition> Override
		{
			get { return overrideField; }
			set { overrideField = value; }
		}
	}
}
