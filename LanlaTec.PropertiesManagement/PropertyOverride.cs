using System;
using LanlaTec.Common.Exceptions;
using LanlaTec.Common.Text;

namespace LanlaTec.PropertiesManagement
{
	public class PropertyOverride : IProperty
	{
		private string _contextName;
		private string _propertyName;

		private bool _cacheParsedValue = true;
		private string _value;

		public static readonly string CONTEXT_NAME_REGEX = @"^(\!?[a-zA-Z\d_\.]+)$";

		public static readonly string PROPERTY_NAME_REGEX = @"[a-zA-Z\d_\.]+";
		public static readonly string PROPERTY_NAME_FULL_REGEX = String.Format(@"^({0})$", PROPERTY_NAME_REGEX);

		/// <summary>
		/// Gets or sets the target context the property will be added to.
		/// </summary>
		public IPropertyContext Context { get; set; }

		/// <summary>
		/// Gets the owner <see cref="IPropertyContext"/>.
		/// </summary>
		/// <value>The owner <see cref="IPropertyContext"/>.</value>
		public IPropertiesOwner Owner
		{
			get { return Context; }
		}

		/// <summary>
		/// Gets or sets the name of the context.
		/// </summary>
		/// <value>The name of the context.</value>
		public string ContextName
		{
			get { return _contextName; }
			set { _contextName = value; }
		}

		/// <summary>
		/// Gets or sets the name of the property.
		/// </summary>
		/// <value>The name of the property.</value>
		public string PropertyName
		{
			get { return _propertyName; }
			set { _propertyName = value; }
		}

		string IProperty.Name { get { return PropertyName; } }

		/// <summary>
		/// Gets or sets the parsed value. Used by the properties engine when resolving references.
		/// </summary>
		/// <value>The parsed value.</value>
		public string ParsedValue { get; set; }

		/// <summary>
		/// Gets or sets the value.
		/// </summary>
		/// <value>The value.</value>
		public string Value
		{
			get
			{
				return _value;
			}
			set
			{
				_value = value;

				WasAlreadyParsed = false;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether parsed value is kept.
		/// </summary>
		/// <value>True if will not reparse the value value every time it's needed.</value>
		public bool Cache
		{
			get { return _cacheParsedValue; }
			set { _cacheParsedValue = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether value was parsed.
		/// </summary>
		/// <value><c>true</c> if was already parsed; otherwise, <c>false</c>.</value>
		public bool WasAlreadyParsed { get; set; }

		public override string ToString()
		{
			return String.Format("{0}(Override)", this.GetFullName());
		}

		public string GetKey()
		{
			return String.Format("{0}:{1}", ContextName, PropertyName);
		}

		public void Validate()
		{
			if (StringHelper.IsNullOrEmptyOrInvalid(ContextName, CONTEXT_NAME_REGEX)) throw ExceptionsHelper.GetStringException("ContextName", ContextName, PropertyContext.NAME_FULL_REGEX);
			if (StringHelper.IsNullOrEmptyOrInvalid(PropertyName, PROPERTY_NAME_FULL_REGEX)) throw ExceptionsHelper.GetStringException("PropertyName", PropertyName, PROPERTY_NAME_FULL_REGEX);
		}
	}
}
