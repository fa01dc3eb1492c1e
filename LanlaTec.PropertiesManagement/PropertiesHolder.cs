using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using LanlaTec.Common.Exceptions;
using LanlaTec.PropertiesManagement.MetaModel;
using log4net;

namespace LanlaTec.PropertiesManagement
{
	/// <summary>
	/// Base class for an object that holds properties, such as a PropertyContext.
	/// </summary>
	public abstract class PropertiesHolder : IPropertiesOwner
	{
		private Dictionary<string, Property> _properties;

		public static readonly string NAME_PROP = "Name";
		public static readonly string NAME_REGEX = @"[a-zA-Z\d_]+";
		public static readonly string NAME_GROUPED_REGEX = String.Format(@"({0})", NAME_REGEX);
		public static readonly string NAME_FULL_REGEX = String.Format(@"^{0}$", NAME_GROUPED_REGEX);

		/// <summary>
		/// Gets or sets the name.
		/// </summary>
		/// <value>The name.</value>
		public abstract string Name { get; set; }

		/// <summary>
		/// Gets or sets the owner <see cref="IPropertyContext"/>.
		/// </summary>
		/// <value>The owner <see cref="IPropertyContext"/>.</value>
		public virtual IPropertiesOwner Owner { get; set; }

		/// <summary>
		/// Gets the properties.
		/// </summary>
		/// <value>The properties.</value>
		internal Dictionary<string, Property> Properties
		{
			get { return _properties; }
		}

		/// <summary>
		/// Adds the property if it's name isn't used already.
		/// Properties can't be removed once they're added.
		/// </summary>
		/// <param name="property">The property.</param>
		/// <exception cref="ArgumentNullException">Thrown when property is null.</exception>
		/// <exception cref="ArgumentException">Thrown when the property is already added or name is invalid.</exception>
		public void AddProperty(Property property)
		{
			AddProperty(property, false);
		}

		/// <summary>
		/// Adds the property if it's name isn't used already.
		/// </summary>
		/// <param name="property">The property.</param>
		/// <param name="replace">if set to <c>true</c> replaces an existing property, otherwise throws exception.</param>
		/// <exception cref="ArgumentNullException">Thrown when property is null.</exception>
		/// <exception cref="ArgumentException">Thrown when the property is already added or name is invalid.</exception>
		public virtual void AddProperty(Property property, bool replace)
		{
			if (property == null) throw new ArgumentNullException("property");
			if (string.IsNullOrEmpty(property.Name)) throw ExceptionsHelper.GetStringException("property name", property.Name);
			if (!Regex.IsMatch(property.Name, NAME_FULL_REGEX)) throw new InvalidStringException("property name", property.Name, NAME_FULL_REGEX);

			Property
				replacedProperty = null;

			if (_properties == null)
			{
				_properties = new Dictionary<string, Property>();
			}
			else
			{
				if (_properties.TryGetValue(property.Name, out replacedProperty))
				{
					if (!replace)
						throw new ArgumentException(string.Format("Property \"{0}\" was already added!", property.Name));
				}
			}

			if (replacedProperty != null)
			{
				// remove old property
				replacedProperty.Context = null;
				replacedProperty.Owner = null;
			}

			if (PropertyContextManager.Logger.IsDebugEnabled)
			{
				if (replacedProperty != null)
				{
					PropertyContextManager.Logger.DebugFormat("Replacing {0} \"{1}\"", property.GetType().Name, property.Name);
				}
				else
				{
					PropertyContextManager.Logger.DebugFormat("Adding {0} \"{1}\"", property.GetType().Name, property.Name);
				}
			}

			property.Owner = this;

			_properties[property.Name] = property;
		}

		/// <summary>
		/// Removes the property if it was previously added.
		/// </summary>
		/// <exception cref="ArgumentException">Thrown when name is invalid or property wasn't previously added.</exception>
		public virtual void RemoveProperty(string propName)
		{
			if (string.IsNullOrEmpty(propName)) throw ExceptionsHelper.GetStringArgumentException("propName", propName);
			if (!Regex.IsMatch(propName, NAME_FULL_REGEX)) throw new InvalidStringArgumentException("propName", propName, NAME_FULL_REGEX); 
			
			Property 
				property = null;

			if (_properties == null || !_properties.TryGetValue(propName, out property))
				throw new ArgumentException(string.Format("The property named \"{0}\" was not found!", propName));

			property.Context = null;
			property.Owner = null;

			if(PropertyContextManager.Logger.IsDebugEnabled) PropertyContextManager.Logger.DebugFormat("Removing property \"{0}\"", propName);
			
			_properties.Remove(propName);
		}

		/// <summary>
		/// Determines whether the specified property name is already added.
		/// </summary>
		/// <param name="propName">Name of the property.</param>
		/// <returns>
		/// 	<c>true</c> if the specified property name is added; otherwise, <c>false</c>.
		/// </returns>
		public virtual bool HasProperty(string propName)
		{
			return (_properties != null && _properties.ContainsKey(propName));
		}

		/// <summary>
		/// Gets the property by name.
		/// </summary>
		/// <param name="propName">Name of the property.</param>
		/// <returns>The property or null.</returns>
		public Property GetProperty(string propName)
		{
			Property
				property = null;

			if (_properties != null)
				_properties.TryGetValue(propName, out property);

			return property;
		}

		/// <summary>
		/// Gets the count of properties using this context.
		/// </summary>
		/// <returns></returns>
		public int GetPropertiesCount()
		{
			return _properties != null ? _properties.Count : 0;
		}

		internal void Convert(ILog logger, IList<PropertyDefinition> definitions)
		{
			if (definitions != null && definitions.Count > 0)
			{
				if (logger.IsDebugEnabled)
				{
					logger.DebugFormat("Properties count: {0}", definitions.Count);
				}

				foreach (var definition in definitions)
				{
					var property = definition.Convert(logger);
					AddProperty(property);
				}
			}
		}
	}
}
