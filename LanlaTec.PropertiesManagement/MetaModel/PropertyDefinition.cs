using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Xml.Serialization;
using LanlaTec.Common.Validation;
using log4net;

namespace LanlaTec.PropertiesManagement.MetaModel
{
	[XmlType(Namespace = "http://schemas.example/propertiesManagement")]
	[XmlRoot(Namespace = "http://schemas.example/propertiesManagement", IsNullable = true)]
	[GeneratedCode("Xsd2Code", "3.0.0.0")]
	public class PropertyDefinition : PropertyDefinitionGenerated, IValidatable
	{
		public Property Convert(ILog logger)
		{
			if (logger.IsDebugEnabled) logger.DebugFormat("Converting \"{0}:{1}\" instance...", GetType().Name, Name);

			IDisposable logStackEntry = null;
			try
			{
				if (!string.IsNullOrEmpty(Name))
					logStackEntry = ThreadContext.Stacks[PropertyContextManager.LOG_STACK_NAME].Push(Name);

				if (logger.IsDebugEnabled)
				{
					logger.DebugFormat("Description: {0}", Description);
					logger.DebugFormat("Value: {0}", Value);
				}

				var property = new Property();
				property.Name = Name;
				property.Value = Value;

				property.Description = Description;
				property.Cache = Cache;

				property.Convert(logger, Properties);
				
				return property;
			}
			finally
			{
				if (logStackEntry != null)
					logStackEntry.Dispose();
			}
		}

		#region IValidatable Members

		public string GetValidationId()
		{
			return Name;
		}

		public ValidationResult Validate()
		{
			var result = new ValidationResult(this);

			ValidationHelper.ValidateStringProperty(result, "Name", Name, PropertiesHolder.NAME_FULL_REGEX);
			ValidationHelper.ValidateStringProperty(result, "Description", Description, null);

			if (Properties != null)
			{
				foreach (var childProperty in Properties)
				{
					result.AddChildResult(childProperty.Validate());
				}
			}

			return result;
		}

		#endregion
	}
}
