/*
 * Named node whose Owner link lets owners form a parent chain.
 */
namespace LanlaTec.PropertiesManagement
{
    public interface IPropertiesOwner
    {
        string Name { get;}
        IPropertiesOwner Owner { get; }
    }
}
