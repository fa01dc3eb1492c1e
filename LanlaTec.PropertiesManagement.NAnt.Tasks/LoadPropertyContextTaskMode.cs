/*
 * Selects how the load task treats a context name that is already registered.
 */
namespace LanlaTec.PropertiesManagement.NAnt.Tasks {
    public enum LoadPropertyContextTaskMode {
        LoadOnlyIfNotLoaded = 0,
        Load = 1,
        Reload = 2
    }
}
