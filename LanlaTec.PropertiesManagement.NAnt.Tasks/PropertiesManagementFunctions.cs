/*
 * Exposes property-context and property-stack lookups as NAnt expression functions under the
 * "propman" prefix. Each function resolves a stack or context by name through the shared
 * NAntPropertyContextManager singleton. It then returns a parsed property value, a list of child
 * context names, or an existence flag. Overloads that take no name read the current context or
 * stack name from two project properties, so those properties must be set before the short forms
 * are used.
 */
using LanlaTec.Common.Exceptions;
using NAnt.Core;
using NAnt.Core.Attributes;

namespace LanlaTec.PropertiesManagement.NAnt.Tasks {
    [FunctionSet("propman", "Properties Management")]
    public class PropertiesManagementFunctions : FunctionSetBase {
        /// <summary>
        /// Project property holding the context name used by the one-argument get-ctx-prop and by
        /// the parameterless child-name functions.
        /// </summary>
        public const string CURRENT_PROPERTY_CONTEXT_PROPERTY_NAME = "PropMan.CurrentCtx";
        /// <summary>
        /// Project property holding the stack name used by the one-argument get-stack-prop.
        /// </summary>
        public const string CURRENT_PROPERTY_CONTEXT_STACK_PROPERTY_NAME = "PropMan.CurrentStack";

        public PropertiesManagementFunctions(Project project, PropertyDictionary propDic) : base(project, propDic) {}

        #region Property Stack
        [Function("get-stack-prop")]
        public string GetStackProperty(string propLocator) {
            return GetStackProperty(Project.Properties[CURRENT_PROPERTY_CONTEXT_STACK_PROPERTY_NAME], propLocator);
        }

        [Function("get-stack-prop")]
        public string GetStackProperty(string stackName, string propLocator) {
            var stack = NAntPropertyContextManager.Instance.GetStack(stackName);
            var prop = stack.GetValue(propLocator);

            // Only the property's ParsedValue reaches the build script.
            return prop.ParsedValue;
        }
        #endregion

        #region Context
        [Function("get-ctx-prop")]
        public string GetProperty(string propLocator) {
            return GetProperty(Project.Properties[CURRENT_PROPERTY_CONTEXT_PROPERTY_NAME], propLocator);
        }

        [Function("get-ctx-prop")]
        public string GetProperty(string contextName, string propLocator) {
            var ctx = NAntPropertyContextManager.Instance.GetContext(contextName);
            var prop = ctx.GetValue(propLocator);

            return prop.ParsedValue;
        }

        [Function("get-child-ctxs-names")]
        public string GetChildContextsNames() {
            return GetChildContextsNames(Project.Properties[CURRENT_PROPERTY_CONTEXT_PROPERTY_NAME]);
        }

        [Function("get-child-ctxs-names")]
        public string GetChildContextsNames(string ctxName) {
            // A null or empty name throws here, before the manager is consulted. This also covers
            // the parameterless form when the current-context property yields null or empty.
            if(string.IsNullOrEmpty(ctxName)) throw ExceptionsHelper.GetStringArgumentException("ctxName", ctxName);

            var ctx = NAntPropertyContextManager.Instance.GetContext(ctxName);
            return ctx.GetChildContextsNames();
        }

        [Function("get-child-ctxs-full-names")]
        public string GetChildContextsFullNames() {
            return GetChildContextsFullNames(Project.Properties[CURRENT_PROPERTY_CONTEXT_PROPERTY_NAME]);
        }

        [Function("get-child-ctxs-full-names")]
        public string GetChildContextsFullNames(string ctxName) {
            // Same guard as get-child-ctxs-names; the two differ only in which name list the
            // context returns.
            if(string.IsNullOrEmpty(ctxName)) throw ExceptionsHelper.GetStringArgumentException("ctxName", ctxName);

            var ctx = NAntPropertyContextManager.Instance.GetContext(ctxName);
            return ctx.GetChildContextsFullNames();
        }
        #endregion

        #region Existance
        [Function("has-ctx")]
        public bool HasContext(string stackName, string ctxKey) {
            return NAntPropertyContextManager.Instance.GetStack(stackName).HasContext(ctxKey);
        }

        [Function("has-ctx")]
        public bool HasContext(string ctxKey) {
            return NAntPropertyContextManager.Instance.HasContext(ctxKey);
        }

        [Function("has-stack")]
        public bool HasStack(string stackName) {
            return NAntPropertyContextManager.Instance.HasStack(stackName);
        }
        #endregion
    }
}
