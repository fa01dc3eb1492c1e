/*
 * Adapts a NAnt Project to IPropertyContext so that the project's properties can be looked up like
 * any other property context. GetValue copies a matching NAnt property into a new Property and
 * sets this wrapper as that property's context. TryToGetOverride hands back the original property,
 * and HasPropertyOverride reports false, so no override ever applies. The wrapper reports no
 * parent and no owner, and its name is always "NAnt".
 */
using System;
using NAnt.Core;
using LanlaTec.PropertiesManagement;

namespace LanlaTec.PropertiesManagement.NAnt.Tasks {
    public class NAntProjectPropertyContextWrapper : IPropertyContext {
        private Project _nantProject = null;
        /// <summary>
        /// This fixed value is returned by both Name and Alias.
        /// </summary>
        private string _name = "NAnt";

        public NAntProjectPropertyContextWrapper(Project nantProject) {
            if(nantProject == null) throw new ArgumentNullException("nantProject");
            _nantProject = nantProject;
        }

        #region IPropertyContext Members
        public PropertyContext ParentContext {
            // Returning null makes this wrapper a root context with no parent.
            get { return null; }
        }

        public IPropertiesOwner Owner {
            get { return null; }
        }

        public string Name {
            get { return _name; }
            set { throw new NotImplementedException(); }
        }

        public string Alias {
            get { return _name; }
            set { throw new NotImplementedException(); }
        }


        public void Validate() { }

        /// <summary>
        /// Example: if the locator "build.dir" exists in the project, the result is a new Property
        /// named "build.dir" that holds the project's string value. The parseValue flag is not
        /// read, so the value comes back exactly as stored. A missing locator is passed to
        /// PropertyContextManager.ProcessPropertyNotFound with the caller's action, and if that
        /// call returns, the result is null.
        /// </summary>
        public IProperty GetValue(string propLocator, PropertyNotFoundAction actionIfPropertyNotFound, bool parseValue) {
            Property result = null;

            if(_nantProject.Properties.Contains(propLocator)) {
                result = new Property();
                result.Name = propLocator;
                result.Value = _nantProject.Properties[propLocator];
                result.Description = string.Format("Wrapped \"{0}\" NAnt project property.", propLocator);
                result.Context = this;
            }

            if(result == null) {
                PropertyContextManager.ProcessPropertyNotFound(propLocator, actionIfPropertyNotFound);
            }
            return result;
        }

        /// <summary>
        /// Always false, which matches TryToGetOverride returning the original property unchanged.
        /// </summary>
        public bool HasPropertyOverride(string fullName) {
            return false;
        }

        public IPropertyContext GetContext(string ctxLocator, PropertyNotFoundAction actionIfNotFound) {
            throw new NotImplementedException();
        }

        public string GetChildContextsFullNames() {
            throw new NotImplementedException();
        }
        
        public PropertyOverride GetPropertyOverride(string fullName) {
            throw new NotSupportedException(
                string.Format("The {0} property context does not support PropertyOverrides!", GetType().Name));
        }

        public void ParseValue(IProperty valueOwner, PropertyNotFoundAction actionIfPropertyNotFound) {
            throw new NotImplementedException();
        }

        public string ParseValue(string value, PropertyNotFoundAction actionIfPropertyNotFound) {
            throw new NotImplementedException();
        }

        public IProperty TryToGetOverride(IProperty original, string propFullName, string propFullNameAlias) {
            return original;
        }

        public IPropertyContainer Switch(string containerLocator, PropertyNotFoundAction actionIfPropertyNotFound) {
            throw new NotImplementedException();
        }
        #endregion
    }
}
