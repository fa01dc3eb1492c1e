namespace LanlaTec.PropertiesManagement
{
    /// <summary>
    /// A container of properties, and other property contexts.
    /// </summary>
    public interface IPropertyContainer
    {
        IPropertyContainer Switch(string containerLocator, PropertyNotFoundAction actionIfPropertyNotFound);
        IProperty GetValue(string propLocator, PropertyNotFoundAction actionIfPropertyNotFound, bool parseValue);
    }
}
