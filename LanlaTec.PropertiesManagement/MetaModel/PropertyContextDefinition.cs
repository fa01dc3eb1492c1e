using System.CodeDom.Compiler;
using System.Xml.Serialization;
using LanlaTec.Common.Validation;
using log4net;

namespace LanlaTec.PropertiesManagement.MetaModel
{
	[XmlRoot("Context", Namespace = "http://schemas.example/propertiesManagement", IsNullable = false)]
	[XmlType(Namespace = "http://schemas.example/propertiesManagement")]
	[GeneratedCode("Xsd2Code", "3.0.0.0")]
	public class PropertyContextDefinition : PropertyContextDefinitionGenerated, IValidatable
	{
		internal PropertyContext Convert()
		{
			var context = new PropertyContext();
			context.Name = Name;

			using (ThreadContext.Stacks[PropertyContextManager.LOG_STACK_NAME].Push(context.Name))
			{
				context.Convert(PropertyContextManager.Logger, Properties);

				if (Overrides != null && Overrides.Count > 0)
				{
					if (PropertyContextManager.Logger.IsDebugEnabled)
					{
						PropertyContextManager.Logger.DebugFormat("Overrides count: {0}", Overrides.Count);
					}

					foreach (var overrideDefinition in Overrides)
					{
						var propertyOverride = overrideDefinition.Convert(PropertyContextManager.Logger);
						context.AddPropertyOverride(propertyOverride);
					}
				}

				if (ChildContexts != null && ChildContexts.Count > 0)
				{
					if (PropertyContextManager.Logger.IsDebugEnabled)
					{
						PropertyContextManager.Logger.DebugFormat("Child contexts count: {0}", ChildContexts.Count);
					}

					foreach (var childContextDefinition in ChildContexts)
					{
						if (PropertyContextManager.Logger.IsDebugEnabled)
						{
							PropertyContextManager.Logger.DebugFormat("Converting child context \"{0}\"", childContextDefinition.Name);
						}

						context.AddChildContext(childContextDefinition.Convert());
					}
				}
			}

			return context;
		}

		#region IValidatable Members

		public string GetValidationId()
		{
			return Name;
		}

		public ValidationResult Validate()
		{
			var result = new ValidationResult(this);

			ValidationHelper.ValidateStringProperty(result, "Name", Name, PropertyContext.NAME_FULL_REGEX);

			if (Properties != null && Properties.Count > 0)
			{
				var propertiesResult = new ValidationResult("Properties");
				foreach (var propertyDefinition in Properties)
				{
					propertiesResult.AddChildResult(propertyDefinition.Validate());
				}
				result.AddChildResult(propertiesResult);
			}

			if (Overrides != null && Overrides.Count > 0)
			{
				var overridesResult = new ValidationResult("Overrides");
				foreach (var overrideDefinition in Overrides)
				{
					overridesResult.AddChildResult(overrideDefinition.Validate());
				}
				result.AddChildResult(overridesResult);
			}

			if (ChildContexts != null && ChildContexts.Count > 0)
			{
				var childContextsResult = new ValidationResult("ChildContexts");
				foreach (var childContextDefinition in ChildContexts)
				{
					childContextsResult.AddChildResult(childContextDefinition.Validate());
				}
				result.AddChildResult(childContextsResult);
			}


			return result;
		}

		#endregion
	}
}
