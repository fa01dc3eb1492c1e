namespace LanlaTec.PropertiesManagement
{
    public interface IProperty
    {
        /// <summary>
        /// Gets the property context.
        /// </summary>
        /// <value>
        /// The context.
        /// </value>
        IPropertyContext Context { get; }

        /// <summary>
        /// Gets the property's owner.
        /// </summary>
        /// <value>
        /// The owner.
        /// </value>
        IPropertiesOwner Owner { get; }
        
        /// <summary>
        /// Gets the unique property name in the context.
        /// </summary>
        /// <value>
        /// The name of the property.
        /// </value>
        string Name { get; }

        /// <summary>
        /// Gets or sets the (parsed) value of the property.
        /// </summary>
        /// <value>
        /// The value, i.e. the part after the separator.
        /// </value>
        string ParsedValue { get; set; }

        /// <summary>
        /// Gets or sets the (raw, unparsed) value of the property.
        /// </summary>
        /// <value>
        /// The value, i.e. the part after the separator.
        /// </value>
        string Value { get; set; }

        bool Cache { get; set; }
        
        bool WasAlreadyParsed { get; set; }
    }
}
