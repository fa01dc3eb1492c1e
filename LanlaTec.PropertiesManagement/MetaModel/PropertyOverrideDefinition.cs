using System.CodeDom.Compiler;
using System.Xml.Serialization;
using LanlaTec.Common.Validation;
using log4net;

namespace LanlaTec.PropertiesManagement.MetaModel
{
	[XmlRoot(Namespace = "http://schemas.example/propertiesManagement", IsNullable = true)]
	[XmlType(Namespace = "http://schemas.example/propertiesManagement")]
	[GeneratedCode("Xsd2Code", "3.0.0.0")]
	public class PropertyOverrideDefinition : PropertyOverrideDefinitionGenerated, IValidatable
	{
		internal PropertyOverride Convert(ILog logger)
		{
			if (logger.IsDebugEnabled) logger.DebugFormat("Converting {0} instance \"{1}\"...", GetType().Name, this);

			PropertyOverride 
				propertyOverride = null;

			using (ThreadContext.Stacks[PropertyContextManager.LOG_STACK_NAME].Push(ToString()))
			{
				if (logger.IsDebugEnabled) logger.DebugFormat("Value: {0}", Value);

				propertyOverride = new PropertyOverride();
				propertyOverride.ContextName = ContextName;
				propertyOverride.PropertyName = PropertyName;
				propertyOverride.Value = Value;
			}

			return propertyOverride;
		}

		#region IValidatable Members

		public string GetValidationId()
		{
			return ToString();
		}

		public ValidationResult Validate()
		{
			var result = new ValidationResult(this);

			ValidationHelper.ValidateStringProperty(result, "ContextName", ContextName, PropertyOverride.CONTEXT_NAME_REGEX);
			ValidationHelper.ValidateStringProperty(result, "PropertyName", PropertyName, PropertyOverride.PROPERTY_NAME_FULL_REGEX);

			return result;
		}

		#endregion
		
		public override string ToString()
		{
			return string.Format("{0}:{1}", ContextName, PropertyName);
		}
	}
}
