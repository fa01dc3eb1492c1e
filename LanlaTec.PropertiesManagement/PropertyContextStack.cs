/*
 * Keeps an ordered list of property contexts, the last added being the innermost, plus named links
 * to other stacks, and resolves property locators against them. A lookup first follows any 'name|'
 * prefixes through related stacks, then searches contexts from innermost to outermost. It then
 * lets contexts from just below the hit up to the innermost replace the found property, and
 * finally resolves the property's references against the stack that owned it. GetValue, AddContext
 * and AddRelatedStack push this stack's label onto a log4net thread context stack while they run,
 * and each related stack visited pushes its relationship name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using LanlaTec.Common.Collections;
using LanlaTec.Common.Exceptions;
using log4net;

namespace LanlaTec.PropertiesManagement
{
    public class PropertyContextStack : IPropertyContainer
    {
        public static readonly string CONTAINER_LOCATOR_REGEX = 
            String.Format(@"^\>{0}$",
                          PropertiesHolder.NAME_REGEX);

        private string _name;
        /// <summary>
        /// Index 0 is the outermost context and the last index the innermost; the list is created
        /// on the first AddContext.
        /// </summary>
        private IList<IPropertyContext> _ctxs;
        /// <summary>
        /// Targets reachable through 'relationshipName|' locator prefixes or Switch; created on the
        /// first AddRelatedStack.
        /// </summary>
        private Dictionary<string, PropertyContextStack> _relatedStacks;

        public string Name
        {
            get { return this._name; }
            set { this._name = value; }
        }

        /// <summary>
        /// Leaves Name null, so Validate and the methods calling it throw until Name is set.
        /// </summary>
        public PropertyContextStack()
        {
        }

        public PropertyContextStack(string name) : this()
        {
            if (String.IsNullOrEmpty(name)) throw ExceptionsHelper.GetStringArgumentException("name", name);
            Name = name;
        }

        public void AddContext(IPropertyContext ctx)
        {
            if (ctx == null) throw new ArgumentNullException("ctx");

            ctx.Validate();

            string fullName;

            // The entry is popped when the using block disposes it, so log lines written meanwhile
            // carry this stack's label.
            using (ThreadContext.Stacks[PropertyContextManager.LOG_STACK_NAME].Push(this.GetLogStackString()))
            {
                fullName = ctx.GetFullName();

                if (PropertyContextManager.Logger.IsDebugEnabled) 
                    PropertyContextManager.Logger.DebugFormat("Adding context \"{0}\"...", fullName);

                // The duplicate check runs only once the list exists, and it looks for a context
                // whose Name equals the new context's full name.
                if (this._ctxs == null)
                    this._ctxs = new List<IPropertyContext>();

                else if (this.HasContext(fullName))
                    throw new ArgumentException(string.Format("The context \"{0}\" was already added!", fullName));

                this._ctxs.Add(ctx);
            
            }

        }

        /// <summary>
        /// Relationship names are unique per stack and a repeat throws; the dictionary does allow
        /// one target stack under several names.
        /// </summary>
        public void AddRelatedStack(string relationshipName, PropertyContextStack stack)
        {
            this.Validate();

            if (String.IsNullOrEmpty(relationshipName)) throw ExceptionsHelper.GetStringArgumentException("relationshipName", relationshipName);

            if (stack == null) throw new ArgumentNullException("stack");

            stack.Validate();

            using (ThreadContext.Stacks[PropertyContextManager.LOG_STACK_NAME].Push(this.GetLogStackString()))
            {
                if (this._relatedStacks == null)
                    this._relatedStacks = new Dictionary<string, PropertyContextStack>();

                else if (this.HasRelatedStack(relationshipName))
                    throw new ArgumentException(string.Format("The relationship \"{0}\" was already added!", relationshipName));

                if (PropertyContextManager.Logger.IsDebugEnabled)
                {
                    PropertyContextManager.Logger.DebugFormat("Adding relationship \"{0}\" to stack \"{1}\"...", relationshipName, stack.Name);
                }
                this._relatedStacks.Add(relationshipName, stack);
            }
        }

        public void RemoveContext(string ctxName)
        {
            if (String.IsNullOrEmpty(ctxName)) throw ExceptionsHelper.GetStringArgumentException("ctxName", ctxName);

            int ctxIdx = this.GetIndexOf(ctxName);
            // GetIndexOf returns -1 when the list was never created, so RemoveAt is reached only
            // on an existing list.
            if(ctxIdx == -1) throw new ArgumentException(PropertyContextManager.GetContextNotFoundMessage(ctxName));

            this._ctxs.RemoveAt(ctxIdx);

        }

        public IProperty GetValue(string propLocator, PropertyNotFoundAction actionIfPropertyNotFound, bool parseValue)
        {
            this.Validate();

            using (ThreadContext.Stacks[PropertyContextManager.LOG_STACK_NAME].Push(this.GetLogStackString()))
            {
                return this.GetValueInternal(propLocator, actionIfPropertyNotFound, parseValue);
            }

        }

        private IProperty GetValueInternal(string propLocator, PropertyNotFoundAction actionIfPropertyNotFound, bool parseValue)
        {
            int relatedStacksPushed = 0;

            if (String.IsNullOrEmpty(propLocator)) 
                throw ExceptionsHelper.GetStringArgumentException("propLocator", propLocator);

            if (!Regex.IsMatch(propLocator, IPropertyContainerExtensions.PROPERTY_LOCATOR_REGEX))
                throw new InvalidStringArgumentException("propLocator", propLocator, IPropertyContainerExtensions.PROPERTY_LOCATOR_REGEX);

            //First we parse the property locator...
            if (PropertyContextManager.Logger.IsDebugEnabled)
                PropertyContextManager.Logger.DebugFormat("Parsing \"{0}\" locator...", propLocator);

            PropertyContextStack ownerStack = this;
            string locator = propLocator;

            //Check if its a property with an explicit form...
            var pipeIdx = locator.IndexOf('|');
            // Each 'name|' prefix moves to that related stack of the current one, so in 'a|b|x' x
            // is looked up in b, reached from a. A missing relationship sets ownerStack to null,
            // which ends the loop and leads to a null result unless ProcessRelatedStackNotFound
            // threw.
            while (pipeIdx > -1 && ownerStack != null)
            {

                var relName = locator.Substring(0, pipeIdx);
                locator = locator.Substring(pipeIdx + 1);

                if (PropertyContextManager.Logger.IsDebugEnabled)
                    PropertyContextManager.Logger.DebugFormat("Switching to related stack \"{0}\"...", relName);

                if (ownerStack.HasRelatedStack(relName))
                {
                    //We switch the stacks...
                    ownerStack = ownerStack.GetRelatedStack(relName);
                    // Pushed without a using block; the counter lets the loop after the lookup pop
                    // exactly these entries.
                    log4net.ThreadContext.Stacks[PropertyContextManager.LOG_STACK_NAME].Push(relName);
                    relatedStacksPushed++;
                }

                else
                {

                    ProcessRelatedStackNotFound(actionIfPropertyNotFound, relName);

                    ownerStack = null;

                }

                pipeIdx = locator.IndexOf('|');

            }

            IProperty prop = null;
            if (ownerStack != null)
            {
                // A reached stack with no contexts throws whatever actionIfPropertyNotFound says.
                if (ownerStack.GetContextCount() == 0)
                    throw new InvalidOperationException(string.Format("The stack \"{0}\" does not have any contexts!", ownerStack.Name));

                //we start in the innermost context...
                IPropertyContext ctx = null; 
                var i = ownerStack.GetContextCount() - 1;
                // Plain lookup with DoNothing and no parsing, innermost first, stopping at the
                // first context that has the property; i ends one below the hit.
                while (i >= 0 && prop == null)
                {
                    ctx = ownerStack._ctxs[i];
                    prop = ctx.GetValue(locator, PropertyNotFoundAction.DoNothing, false);
                    i--;
                }

                // i is one below the hit, or -1 for a hit at index 0, which is clamped to 0. Each
                // context from there to the innermost gets prop from TryToGetOverride and passes
                // its result on. With three contexts, a hit at 2 visits 1 and 2, and a hit at 0
                // visits 0, 1 and 2.
                if (prop != null)
                {
                    //if the property was found in a context not at the bottom...
                    if (i < 0) i = 0;

                    var propFullName = prop.GetFullName();
                    var propFullNameWithAlias = prop.GetFullNameWithAlias();
                    for (; i < ownerStack._ctxs.Count; i++)
                    {
                        var currentCtx = ownerStack._ctxs[i];
                        prop = currentCtx.TryToGetOverride(prop, propFullName, propFullNameWithAlias);
                    }           

                    // Parsing goes through ownerStack, so references in a related stack's property
                    // resolve against that stack, not this one.
                    if(parseValue)
                        ownerStack.ParseValue(prop, actionIfPropertyNotFound);

                    if (PropertyContextManager.Logger.IsDebugEnabled)
                        PropertyContextManager.Logger.DebugFormat("Locator \"{0}\" value = {1}", propLocator, prop.Value);

                }

                else
                {
                    // Reached only when the owning stack was found but none of its contexts has
                    // the property.
                    PropertyContextManager.ProcessPropertyNotFound(propLocator, actionIfPropertyNotFound);
                }
            }

            // Pops the relationship names pushed while following prefixes; GetValue's using block
            // pops this stack's own label.
            for (var i = 0; i < relatedStacksPushed; i++)
            {
                log4net.ThreadContext.Stacks[PropertyContextManager.LOG_STACK_NAME].Pop();
            }

            return prop;
        }

        /// <summary>
        /// Shared by GetValueInternal and Switch. ThrowError throws, Log writes an error, DoNothing
        /// writes only at debug level, and any other value throws NotSupportedException. The
        /// non-throwing cases return normally and leave the caller to yield null.
        /// </summary>
        private static void ProcessRelatedStackNotFound(PropertyNotFoundAction actionIfPropertyNotFound, string relationshipName)
        {
            switch (actionIfPropertyNotFound)
            {
                case PropertyNotFoundAction.ThrowError:
                    throw new ArgumentException(PropertyContextStack.GetRelatedStackNotFoundMessage(relationshipName));

                case PropertyNotFoundAction.Log:
                    if (PropertyContextManager.Logger.IsErrorEnabled)
                        PropertyContextManager.Logger.Error(PropertyContextStack.GetRelatedStackNotFoundMessage(relationshipName));
                    break;

                case PropertyNotFoundAction.DoNothing:
                    if (PropertyContextManager.Logger.IsDebugEnabled)
                        PropertyContextManager.Logger.Debug(PropertyContextStack.GetRelatedStackNotFoundMessage(relationshipName));
                    break;

                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// A stack named Main yields "MainStack".
        /// </summary>
        public string GetLogStackString()
        {
            return this.Name + "Stack";
        }

        public int GetContextCount()
        {
            return this._ctxs != null ? this._ctxs.Count : 0;
        }

        public void Validate()
        {
            if (String.IsNullOrEmpty(this.Name)) throw ExceptionsHelper.GetStringException("PropertyContextStack instance name", this.Name);
        }

        public bool HasRelatedStack(string relationshipName)
        {
            if (String.IsNullOrEmpty(relationshipName)) throw ExceptionsHelper.GetStringArgumentException("relationshipName", relationshipName);

            return (this._relatedStacks != null && this._relatedStacks.ContainsKey(relationshipName));
        }

        /// <summary>
        /// Matches against each context's Name with case-sensitive ordinal equality.
        /// </summary>
        public bool HasContext(string ctxName)
        {
            if (String.IsNullOrEmpty(ctxName)) throw ExceptionsHelper.GetStringArgumentException("ctxName", ctxName);

            return this._ctxs != null && this._ctxs.FirstOrDefault(inCtx => inCtx.Name.Equals(ctxName)) != null;
        }

        /// <summary>
        /// Matches against each context's Name and throws instead of returning null when none
        /// matches.
        /// </summary>
        public IPropertyContext GetContext(string ctxFullName)
        {
            if (String.IsNullOrEmpty(ctxFullName)) throw ExceptionsHelper.GetStringArgumentException("ctxName", ctxFullName);

            IPropertyContext ctx = null;
            if (this._ctxs != null)
                ctx = this._ctxs.FirstOrDefault(inCtx => inCtx.Name.Equals(ctxFullName));

            if (ctx == null)
                throw new ArgumentException(PropertyContextStack.GetContextNotFoundMessage(ctxFullName));

            return ctx;

        }

        public PropertyContextStack GetRelatedStack(string relationshipName)
        {
            if (String.IsNullOrEmpty(relationshipName)) throw ExceptionsHelper.GetStringArgumentException("relationshipName", relationshipName);

            PropertyContextStack stack = null;
            if (this._relatedStacks == null || !this._relatedStacks.TryGetValue(relationshipName, out stack))
                throw new ArgumentException(PropertyContextStack.GetRelatedStackNotFoundMessage(relationshipName));

            return stack;

        }

        private static string GetContextNotFoundMessage(string ctxName)
        {
            return
                String.Format("The \"{0}\" PropertyContext instance was not found!", ctxName);
        }

        private static string GetRelatedStackNotFoundMessage(string relationshipName)
        {
            return 
                String.Format("The related stack \"{0}\" was not found!", relationshipName);
        }

        /// <summary>
        /// Stays -1 when no list exists; RemoveContext treats -1 as not found.
        /// </summary>
        public int GetIndexOf(string ctxName)
        {
            if (String.IsNullOrEmpty(ctxName)) throw ExceptionsHelper.GetStringArgumentException("ctxName", ctxName);

            var ctxIdx = -1;
            if (this._ctxs != null)
                ctxIdx = this._ctxs.IndexOf(ctx => ctx.Name.Equals(ctxName));

            return ctxIdx;
        }

        /// <summary>
        /// Accepts only '&gt;' followed by a holder name and strips the '&gt;' to get the
        /// relationship name. Returns the related stack, or null when it is missing and
        /// actionIfNotFound does not throw.
        /// </summary>
        public IPropertyContainer Switch(string containerLocator, PropertyNotFoundAction actionIfNotFound)
        {
            IPropertyContainer container = null;

            if (String.IsNullOrEmpty(containerLocator))
                throw ExceptionsHelper.GetStringArgumentException("containerLocator", containerLocator);

            if (!Regex.IsMatch(containerLocator, PropertyContextStack.CONTAINER_LOCATOR_REGEX))
                throw new InvalidStringArgumentException("containerLocator", containerLocator, PropertyContextStack.CONTAINER_LOCATOR_REGEX);

            var relName = containerLocator.Substring(1);
            if (this.HasRelatedStack(relName))
            {
                container = this.GetRelatedStack(relName);
            }

            else
            {

                ProcessRelatedStackNotFound(actionIfNotFound, relName);
                
            }

            return container;
        }
    }
}
