namespace LanlaTec.PropertiesManagement
{
    /// <summary>
    /// Read-only interface to a PropertyContext.
    /// A PropertyContext is a hierarchical set of properties.
    /// </summary>
    public interface IPropertyContext : IPropertyContainer, IPropertiesOwner
    {
        /// <summary>
        /// Gets or sets the alias.
        /// </summary>
        /// <value>
        /// The alias.
        /// </value>
        string Alias { get; set; }

        /// <summary>
        /// Gets the parent context of this context, or null.
        /// </summary>
        /// <value>
        /// The parent context.
        /// </value>
        PropertyContext ParentContext { get; }

        string GetChildContextsFullNames();

        IProperty TryToGetOverride(IProperty original, string propFullName, string propFullNameAlias );


        IPropertyContext GetContext(string ctxLocator, PropertyNotFoundAction actionIfNotFound);

        PropertyOverride GetPropertyOverride(string fullName);
        bool HasPropertyOverride(string fullName);

        void Validate();
    }
}
