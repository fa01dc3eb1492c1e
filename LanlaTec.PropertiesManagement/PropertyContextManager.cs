/*
 * Keeps a registry of PropertyContext and PropertyContextStack objects in two dictionaries keyed
 * by name. Adding validates the object and rejects a key that is already present unless
 * replacement is asked for. GetContext resolves a locator string: its leading name selects a
 * registered context, and any remaining segments are handed to that context's own GetContext. The
 * add methods and GetContext run inside a log4net thread-context stack entry so their log lines
 * are tagged. The static ProcessPropertyNotFound decides, per PropertyNotFoundAction, whether a
 * missing property throws, logs or is ignored.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using LanlaTec.Common.Exceptions;
using log4net;

namespace LanlaTec.PropertiesManagement
{
    public class PropertyContextManager
    {
        /// <summary>
        /// Both dictionaries stay null until the first add, and every reader checks for null, so an
        /// empty manager reports no entries without allocating.
        /// </summary>
        private Dictionary<string, PropertyContext> _contexts = null;
        private Dictionary<string, PropertyContextStack> _stacks = null;

        public static readonly string LOG_STACK_NAME = "PropertiesManagement";
        public static readonly string STACK_STRING = "PropertyContextManager";

        /// <summary>
        /// The pattern is anchored at both ends: a grouped leading name, then zero or more
        /// segments, each either ^ or a \ or &gt; separator followed by a name. GetContext reads
        /// group 1 as the leading name and the captures of group 2 as the trailing segments.
        /// </summary>
        public static readonly string CONTEXT_LOCATOR_REGEX = String.Format(@"^{0}(\^|[\\\>]{1})*$",
                                                                            PropertyContext.NAME_GROUPED_REGEX,
                                                                            PropertyContext.NAME_REGEX);

        private static readonly ILog _logger =
            LogManager.GetLogger("LanlaTec.PropertiesManagement");

        public static ILog Logger
        {
            get { return PropertyContextManager._logger; }
        }

        public void AddContext(PropertyContext context)
        {
            this.AddContext(context, false);
        }

        public void AddContext(PropertyContext context, bool replaceExisting)
        {
            if (context == null) throw new ArgumentNullException("ctx");

            context.Validate();

            // The registration key defaults to the context's own Name.
            this.AddContext(context, replaceExisting, context.Name);
        }

        /// <summary>
        /// A caller-chosen key lets a context be registered under a name other than its Name, or
        /// under several keys.
        /// </summary>
        public void AddContext(PropertyContext context, string ctxKey)
        {
            this.AddContext(context, false, ctxKey);
        }

        public void AddContext(PropertyContext context, bool replaceExisting, string ctxKey)
        {
            // Push returns an IDisposable that the using block disposes, popping the entry even
            // when an exception escapes.
            using (ThreadContext.Stacks[PropertyContextManager.LOG_STACK_NAME].Push(STACK_STRING))
            {
                if (PropertyContextManager.Logger.IsDebugEnabled)
                    PropertyContextManager.Logger.DebugFormat("Adding context \"{0}\"...", ctxKey);

                context.Validate();

                // The key is checked after Validate, so an invalid context is reported before an
                // empty key.
                if (String.IsNullOrEmpty(ctxKey)) throw ExceptionsHelper.GetStringArgumentException("ctxKey", ctxKey);

                if (this._contexts == null)
                {
                    this._contexts = new Dictionary<string, PropertyContext>();
                    this._contexts.Add(ctxKey, context);
                }
                else
                {
                    if (this._contexts.ContainsKey(ctxKey))
                    {
                        // The message formats the context object itself, not ctxKey.
                        if (!replaceExisting)
                            throw new ArgumentException(String.Format("The context \"{0}\" was already added!", context));
                        this._contexts[ctxKey] = context;
                    }
                    else
                    {
                        this._contexts.Add(ctxKey, context);
                    }
                }
            }
        }

        public void AddStack(PropertyContextStack stack)
        {
            this.AddStack(stack, false);
        }

        public void AddStack(PropertyContextStack stack, bool replaceExisting)
        {
            if (stack == null) throw new ArgumentNullException("ctx");
            using (ThreadContext.Stacks[PropertyContextManager.LOG_STACK_NAME].Push(STACK_STRING))
            {
                // Validation runs before the debug message, so a stack that fails it is never
                // logged as being added.
                stack.Validate();

                if (PropertyContextManager.Logger.IsDebugEnabled)
                    PropertyContextManager.Logger.DebugFormat("Adding stack \"{0}\"...", stack.Name);
                

                // Stacks are always keyed by their own Name; there is no custom-key overload.
                if (this._stacks == null)
                {
                    this._stacks = new Dictionary<string, PropertyContextStack>();
                    this._stacks.Add(stack.Name, stack);
                }
                else
                {
                    if (this._stacks.ContainsKey(stack.Name))
                    {
                        if (!replaceExisting)
                            throw new ArgumentException(String.Format("The stack \"{0}\" was already added!", stack.Name));
                        this._stacks[stack.Name] = stack;
                    }
                    else
                    {
                        this._stacks.Add(stack.Name, stack);
                    }
                }
            }
        }

        public bool HasContext(string ctxKey)
        {

            // A null or empty key throws instead of returning false.
            if (String.IsNullOrEmpty(ctxKey)) throw ExceptionsHelper.GetStringArgumentException("ctxKey", ctxKey);

            return (this._contexts != null && this._contexts.ContainsKey(ctxKey));
        }

        public bool HasStack(string stackName)
        {

            if (String.IsNullOrEmpty(stackName)) throw ExceptionsHelper.GetStringArgumentException("stackName", stackName);

            return (this._stacks != null && this._stacks.ContainsKey(stackName));
        }

        public PropertyContext GetContext(string ctxLocator)
        {
            if (String.IsNullOrEmpty(ctxLocator)) throw ExceptionsHelper.GetStringArgumentException("ctxKey", ctxLocator);

            using (ThreadContext.Stacks[PropertyContextManager.LOG_STACK_NAME].Push(STACK_STRING))
            {

                if (PropertyContextManager.Logger.IsDebugEnabled)
                    PropertyContextManager.Logger.DebugFormat("Parsing context locator: {0}", ctxLocator);
                
                // Because the pattern is anchored at both ends, a valid locator yields exactly one
                // match, and no match means a malformed locator.
                MatchCollection matches = Regex.Matches(ctxLocator, PropertyContextManager.CONTEXT_LOCATOR_REGEX);
                if (matches.Count == 0) throw new InvalidStringArgumentException("ctxLocator", ctxLocator, PropertyContextManager.CONTEXT_LOCATOR_REGEX);

                PropertyContext ctx = null;
                Match match = matches[0];
                // For a locator such as A>B, where A and B fit the name pattern, group 1 is "A"
                // and group 2 has one capture, ">B". The substring starting at A's length passes
                // ">B" to context A.
                string firstCtxName = match.Groups[1].Captures[0].Value;
                // An unknown leading name leaves ctx null, which reaches the ArgumentException
                // below.
                if (this._contexts != null && this._contexts.TryGetValue(firstCtxName, out ctx))
                {
                    if (match.Groups[2].Captures.Count > 0)
                    {
                        var subLocator = ctxLocator.Substring(firstCtxName.Length);
                        // The nested lookup is called with the Log action, and a null result is
                        // turned into an ArgumentException here, so GetContext never returns null.
                        ctx = (PropertyContext)ctx.GetContext(subLocator, PropertyNotFoundAction.Log);
                        if (ctx == null)
                            throw new ArgumentException(PropertyContextManager.GetContextNotFoundMessage(ctxLocator));
                    }
                }

                if (ctx != null)
                {
                    if (PropertyContextManager.Logger.IsDebugEnabled)
                        PropertyContextManager.Logger.DebugFormat("Found context: {0}", ctx.GetFullName());
                }

                else throw new ArgumentException(PropertyContextManager.GetContextNotFoundMessage(ctxLocator));

                return ctx;
            }
  
        }

        public PropertyContextStack GetStack(string stackName)
        {
            if (String.IsNullOrEmpty(stackName)) throw ExceptionsHelper.GetStringArgumentException("stackName", stackName);

            PropertyContextStack stack = null;
            // Unlike GetContext, this lookup pushes no logging scope and writes no debug output.
            if (this._stacks == null || !this._stacks.TryGetValue(stackName, out stack))
                throw new ArgumentException(PropertyContextManager.GetStackNotFoundMessage(stackName));

            return stack;

        }

        public void RemoveContext(string ctxKey)
        {
            if (String.IsNullOrEmpty(ctxKey)) throw ExceptionsHelper.GetStringArgumentException("ctxKey", ctxKey);

            // When HasContext returns true, _contexts cannot be null, so the Remove call below has
            // a dictionary to act on.
            if(!this.HasContext(ctxKey)) 
                throw new ArgumentException(PropertyContextManager.GetContextNotFoundMessage(ctxKey));

            this._contexts.Remove(ctxKey);

        }

        public void RemoveStack(string stackName)
        {
            if (String.IsNullOrEmpty(stackName)) throw ExceptionsHelper.GetStringArgumentException("stackName", stackName);

            if (!this.HasStack(stackName)) 
                throw new ArgumentException(PropertyContextManager.GetStackNotFoundMessage(stackName));

            this._stacks.Remove(stackName);

        }

        private static string GetStackNotFoundMessage(string stackName)
        {
            return
                String.Format("The \"{0}\" PropertyContextStack instance was not found!", stackName);
        }

        public static string GetContextNotFoundMessage(string ctxKey)
        {
            return 
                String.Format("The context \"{0}\" was not found!", ctxKey);
        }

        /// <summary>
        /// Returns 0 before the first add and after Clear.
        /// </summary>
        public int GetContextCount()
        {
            return this._contexts != null ? this._contexts.Count : 0;
        }

        public int GetStackCount()
        {
            return this._stacks != null ? this._stacks.Count : 0;
        }

        public void Clear()
        {
            // Clear empties the dictionaries but keeps them allocated.
            if (this._contexts != null)
                this._contexts.Clear();

            if (this._stacks != null)
                this._stacks.Clear();
        }

        private static string GetPropertyLocatorNotFoundMessage(string propLocator)
        {
            return
                String.Format("Could not find any property with the locator \"{0}\"!", propLocator);
        }

        private static string GetPropertyLocatorNotFoundLogMessage(string propLocator)
        {
            // The log text is the same as the exception text, passed through one more format step.
            return
                String.Format("{0}", GetPropertyLocatorNotFoundMessage(propLocator));
        }

        /// <summary>
        /// ThrowError logs at error level and then throws. Log logs at error level and returns.
        /// DoNothing writes only a debug line. Any other value, such as an integer cast to the
        /// enum, throws NotSupportedException.
        /// </summary>
        public static void ProcessPropertyNotFound(string propLocator, PropertyNotFoundAction actionIfPropertyNotFound)
        {
            switch (actionIfPropertyNotFound)
            {
                case PropertyNotFoundAction.ThrowError:
                    if (PropertyContextManager.Logger.IsErrorEnabled)
                        PropertyContextManager.Logger.Error(GetPropertyLocatorNotFoundLogMessage(propLocator));
                    throw new ArgumentException(PropertyContextManager.GetPropertyLocatorNotFoundMessage(propLocator));

                case PropertyNotFoundAction.Log:
                    if (PropertyContextManager.Logger.IsErrorEnabled)
                        PropertyContextManager.Logger.Error(PropertyContextManager.GetPropertyLocatorNotFoundLogMessage(propLocator));
                    break;

                case PropertyNotFoundAction.DoNothing:
                    if (PropertyContextManager.Logger.IsDebugEnabled)
                        PropertyContextManager.Logger.DebugFormat("Ignoring error: {0}", PropertyContextManager.GetPropertyLocatorNotFoundLogMessage(propLocator));
                    break;

                default:
                    throw new NotSupportedException(String.Format("The PropertyNotFoundAction \"{0}\" its not supported!", actionIfPropertyNotFound));
            }
        }
    }

}
