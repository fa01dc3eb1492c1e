/*
 * Keeps a named node in a tree of property sets. Each node holds its own properties (its name
 * among them), overrides keyed by property full name, child contexts that link back to their
 * parent, named relationships to other contexts and included contexts. A lookup takes a locator of
 * the form "contextPath:propertyPath" or a bare property path. NavigateToContext walks the context
 * path segment by segment, then the property path is followed through nested properties, and an
 * override held by the starting context may replace the result. Every navigation hop pushes a
 * frame onto the log4net thread-context stack named LOG_STACK_NAME, and each caller pops exactly
 * that many frames in a finally block. Most members call Validate first, so a context needs a
 * valid Name before use, and Deserialize builds a context from an XML definition and merges an
 * optional ".over" file into it.
 */
using System;
using LanlaTec.Common.Exceptions;
using LanlaTec.PropertiesManagement.MetaModel;
using System.Collections.Generic;
using log4net;
using log4net.Core;
using log4net.Appender;
using log4net.Repository.Hierarchy;
using System.Text.RegularExpressions;
using LanlaTec.Common.Collections;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using LanlaTec.Common.Validation;
namespace LanlaTec.PropertiesManagement
{
    /// <summary>
    /// A context is also a PropertiesHolder, so its own properties live in the base class, while
    /// the override and link dictionaries below are kept here.
    /// </summary>
    public class PropertyContext : PropertiesHolder, IPropertyContext
    {
        /// <summary>
        /// Names may hold letters, digits, underscore and dot, one or more of them. Because dot is
        /// in the class, a dotted run such as "a.b" counts as one name token.
        /// </summary>
        public static readonly string NAME_REGEX = @"[a-zA-Z\d_\.]+";

        public static readonly string NAME_GROUPED_REGEX = string.Format(@"({0})", NAME_REGEX);

        public static readonly string NAME_FULL_REGEX = string.Format(@"^{0}$", NAME_GROUPED_REGEX);

        /// <summary>
        /// Splits a context locator into tokens: a run of name characters, or one of the single
        /// characters ^ . \ &gt; !. For example, "^\db" yields "^", "\" and "db". A lone "." is
        /// taken by the name alternative first, but its matched value is still ".", so it still
        /// equals NAVIGATE_TO_CURRENT_STR.
        /// </summary>
        public static readonly string CONTEXT_NAME_SEGMENTS_REGEX = string.Format(@"{0}|([\^\.\\\>\!])", NAME_GROUPED_REGEX);

        /// <summary>
        /// These are the navigation tokens compared against each segment in NavigateToContext. "!",
        /// "\" and "&gt;" take the following segment as their argument, while "^" and "." stand
        /// alone.
        /// </summary>
        private static readonly string NAVIGATE_TO_ALIAS_STR = "!";

        private static readonly string NAVIGATE_TO_CURRENT_STR = ".";

        private static readonly string NAVIGATE_TO_PARENT_STR = "^";

        private static readonly string NAVIGATE_TO_CHILD_STR = "\\";

        private static readonly string NAVIGATE_TO_RELATED_STR = ">";

        /// <summary>
        /// Each override is stored under its GetKey value, which TryToGetOverride matches against a
        /// property's full name or its alias-qualified full name. All four dictionaries stay null
        /// until their first add, and every reader treats null as empty.
        /// </summary>
        private Dictionary<string, PropertyOverride> _overrides = null;

        /// <summary>
        /// Maps a relationship key to a related context. Relating does not touch ParentContext, so
        /// a context can be related from many places but has at most one parent.
        /// </summary>
        private Dictionary<string, PropertyContext> _relatedContexts = null;

        /// <summary>
        /// Each child is keyed by its Name at the moment it was added, and each child here has
        /// ParentContext set to this instance.
        /// </summary>
        private Dictionary<string, PropertyContext> _childContexts = null;

        /// <summary>
        /// Included contexts are keyed by name. Navigation enters them by name without counting a
        /// hop or pushing a log frame.
        /// </summary>
        private Dictionary<string, PropertyContext> _includedContexts = null;

        private PropertyContext _parentContext;
        /// <summary>
        /// An optional second name, matched by the "!" navigation segment and used by
        /// TryToGetOverride for alias-qualified override keys.
        /// </summary>
        public string Alias
        {
            get;
            set;
        }

        /// <summary>
        /// Backing store for Name. While the name is non-empty, this same Property object is also
        /// registered in the context's property list, so the name can be read as the NAME_PROP
        /// property.
        /// </summary>
        private Property _nameProp = new Property()
        {
            Name = PropertiesHolder.NAME_PROP,
            Description = "Context name."
        };

        public override string Name
        {
            get
            {
                return _nameProp.Value;
            }
            // Assigning the current value again does nothing, so the name property is not re-added
            // or removed.
            set
            {
                if (!Object.Equals(_nameProp.Value, value))
                {
                    if (!String.IsNullOrEmpty(value))
                    {
                        // The value is stored before AddProperty because AddProperty calls
                        // Validate, which reads _nameProp and would otherwise see the old,
                        // possibly empty, name. ValidateName throws on a name outside
                        // NAME_FULL_REGEX, and replace=true lets a rename re-register the same
                        // Property.
                        _nameProp.Value = value;
                        ValidateName();
                        AddProperty(_nameProp, true);
                    }
                    else
                    {
                        // The property is removed before the value is cleared because
                        // RemoveProperty calls Validate, which throws on an empty name.
                        if (HasProperty(NAME_PROP))
                            RemoveProperty(NAME_PROP);

                        _nameProp.Value = value;
                    }
                }
            }
        }

        /// <remarks>
        /// Just a readonly property for optimization and easiness of debugging.
        /// </remarks>
        public PropertyContext ParentContext
        {
            get
            {
                return _parentContext;
            }
            // Within this class only AddChildContext sets this and only RemoveChildContext clears
            // it. The "^" navigation segment follows it.
            protected set
            {
                _parentContext = value;
            }
        }

        /// <remarks>
        /// Override method to optimize performance and simplify output for debug.
        /// </remarks>
        public override IPropertiesOwner Owner
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// A context built this way has no name, so every member that calls Validate throws until
        /// Name is assigned.
        /// </summary>
        public PropertyContext()
        {
        }

        /// <summary>
        /// Public constructor for PropertyContext... "name" can not be null or empty!
        /// </summary>
        /// <param name="name">Name of context instance</param>
        public PropertyContext(string name)
            : this()
        {
            // Null or empty is rejected here; a non-empty but malformed name still throws, from
            // the Name setter's validation.
            if (string.IsNullOrEmpty(name))
                throw ExceptionsHelper.GetStringArgumentException("name", name);

            Name = name;
        }

        public override void AddProperty(Property property, bool replace)
        {
            // Validating first keeps a nameless context from holding properties. The pushed name
            // tags the log lines written during the add and is popped when the using block ends.
            Validate();

            using (ThreadContext.Stacks[PropertyContextManager.LOG_STACK_NAME].Push(Name))
            {
                // After the base add, the property is bound to this context. GetValue parses a
                // found property through its Context, so this binding decides which context
                // resolves its value.
                base.AddProperty(property, replace);

                // bind 
                property.Context = this;
            }
        }

        /// <summary>
        /// Use this method to fast add override to a property
        /// </summary>
        /// <param name="propOver">PropertyOverride instance that has a property reference.</param>
        public void AddPropertyOverride(PropertyOverride propOver)
        {
            AddPropertyOverride(propOver, false);
        }

        public void AddPropertyOverride(PropertyOverride propOver, bool replace)
        {
            Validate();

            using (ThreadContext.Stacks[PropertyContextManager.LOG_STACK_NAME].Push(Name))
            {
                if (propOver == null)
                    throw new ArgumentNullException("propOver");

                // ensure
                propOver.Validate();

                // When the dictionary has just been created, replacedOver stays null, so the first
                // override is logged as an add.
                PropertyOverride replacedOver = null;
                string overrideName = propOver.GetKey();
                // With replace=false an existing key throws; with replace=true the old override is
                // captured here and unbound below.
                if (_overrides == null)
                {
                    _overrides = new Dictionary<string, PropertyOverride>();
                }
                else if (_overrides.TryGetValue(overrideName, out replacedOver) && !replace)
                {
                    throw new ArgumentException(string.Format("The property override \"{0}\" was already added!", overrideName));
                }

                if (replacedOver == null)
                {
                    if (PropertyContextManager.Logger.IsDebugEnabled)
                        PropertyContextManager.Logger.DebugFormat("Adding PropertyOverride \"{0}\"", overrideName);
                }
                else
                {
                    // The displaced override is detached so it no longer reports this context as
                    // its owner.
                    replacedOver.Context = null;

                    if (PropertyContextManager.Logger.IsDebugEnabled)
                        PropertyContextManager.Logger.DebugFormat("Replacing PropertyOverride \"{0}\"", overrideName);
                }

                // Bind
                propOver.Context = this;

                // Add or replace.
                _overrides[overrideName] = propOver;
            }
        }

        public void AddChildContext(PropertyContext childCtx)
        {
            Validate();

            using (ThreadContext.Stacks[PropertyContextManager.LOG_STACK_NAME].Push(Name))
            {
                if (childCtx == null) throw new ArgumentNullException("childCtx");

                // ensure
                childCtx.Validate();

                if (_childContexts == null)
                    _childContexts = new Dictionary<string, PropertyContext>();
                else if (_childContexts.ContainsKey(childCtx.Name))
                    throw new ArgumentException(string.Format("The child PropertyContext instance \"{0}\" was already added!", childCtx.Name));

                // A context can have only one parent. To move it, the caller must first call
                // RemoveChildContext on the old parent, which clears ParentContext.
                if (childCtx.ParentContext != null)
                    throw new ArgumentException(string.Format("The PropertyContext instance \"{0}\" its already a child from another context. Please remove it from it before!", childCtx.GetFullName()));

                if (PropertyContextManager.Logger.IsDebugEnabled)
                    PropertyContextManager.Logger.DebugFormat("Adding child PropertyContext instance \"{0}\"", childCtx.Name);

                // The key is the child's Name now; renaming the child later does not change the
                // key it is stored under.
                _childContexts.Add(childCtx.Name, childCtx);

                // The back-link is set after the dictionary add, so a child rejected by the checks
                // above keeps its parent unset.
                childCtx.ParentContext = this;
            }
        }

        /// <summary>
        /// Stores a keyed link to another context, which must itself have a valid name. The key
        /// must be new; a duplicate throws instead of replacing.
        /// </summary>
        public void AddRelationship(string relationshipKey, PropertyContext relatedCtx)
        {
            Validate();

            using (ThreadContext.Stacks[PropertyContextManager.LOG_STACK_NAME].Push(Name))
            {
                if (string.IsNullOrEmpty(relationshipKey))
                    throw ExceptionsHelper.GetStringArgumentException("relationshipKey", relationshipKey);

                if (relatedCtx == null)
                    throw new ArgumentNullException("relatedCtx");

                // ensure
                relatedCtx.Validate();

                if (_relatedContexts == null)
                    _relatedContexts = new Dictionary<string, PropertyContext>();
                else if (_relatedContexts.ContainsKey(relationshipKey))
                    throw new ArgumentException(string.Format("The relationship \"{0}\" was already added!", relationshipKey));

                if (PropertyContextManager.Logger.IsDebugEnabled)
                    PropertyContextManager.Logger.DebugFormat("Adding relationship \"{0}\" to: {1}", relationshipKey, relatedCtx.GetFullName());

                _relatedContexts.Add(relationshipKey, relatedCtx);
            }
        }

        /// <summary>
        /// Unlike the other Add methods, this one does not call Validate on this context, although
        /// it pushes its Name. Only the included context is validated, and its Name becomes the
        /// key.
        /// </summary>
        public void AddContextToIncludedList(PropertyContext ctxToInclude)
        {
            using (ThreadContext.Stacks[PropertyContextManager.LOG_STACK_NAME].Push(Name))
            {
                if (ctxToInclude == null)
                    throw new ArgumentNullException("ctxToInclude");

                // ensure
                ctxToInclude.Validate();

                if (_includedContexts == null)
                    _includedContexts = new Dictionary<string, PropertyContext>();
                else if (_includedContexts.ContainsKey(ctxToInclude.Name))
                    throw new ArgumentException(string.Format("The context \"{0}\" was already included!", ctxToInclude.Name));

                if (PropertyContextManager.Logger.IsDebugEnabled)
                    PropertyContextManager.Logger.DebugFormat("Including context \"{0}\"...", ctxToInclude.GetFullName());

                _includedContexts.Add(ctxToInclude.Name, ctxToInclude);
            }
        }

        /// <summary>
        /// The exact key the override was stored under is required, and a missing key throws rather
        /// than being ignored. This method does not call Validate and pushes no log frame.
        /// </summary>
        public void RemovePropertyOverride(string overFullName)
        {
            if (string.IsNullOrEmpty(overFullName)) throw ExceptionsHelper.GetStringArgumentException("overFullName", overFullName);

            PropertyOverride propOver = null;
            if (_overrides == null || !_overrides.TryGetValue(overFullName, out propOver))
                throw new ArgumentException(GetOverrideNotFoundMessage(overFullName));

            // unbind
            propOver.Context = null;

            // The override was unbound just before, so once it is removed it no longer points back
            // at this context.
            _overrides.Remove(overFullName);
        }

        // internal
        private string GetOverrideNotFoundMessage(string overFullName)
        {
            return string.Format("The override \"{0}\" was not found!", overFullName);
        }

        public override void RemoveProperty(string propName)
        {
            Validate();

            using (ThreadContext.Stacks[PropertyContextManager.LOG_STACK_NAME].Push(Name))
            {
                base.RemoveProperty(propName);
            }
        }

        public override bool HasProperty(string propName)
        {
            return base.HasProperty(propName);
        }

        /// <summary>
        /// Like the other Has* methods, this validates the context and throws on a null or empty
        /// key before checking. A dictionary that was never created gives false.
        /// </summary>
        public bool HasChildContext(string childCtxName)
        {
            Validate();

            if (string.IsNullOrEmpty(childCtxName))
                throw ExceptionsHelper.GetStringArgumentException("childCtxName", childCtxName);

            return _childContexts != null && _childContexts.ContainsKey(childCtxName);
        }

        public bool HasIncludedContext(string includedCtxName)
        {
            Validate();

            if (string.IsNullOrEmpty(includedCtxName))
                throw ExceptionsHelper.GetStringArgumentException("includedCtxName", includedCtxName);

            return _includedContexts != null && _includedContexts.ContainsKey(includedCtxName);
        }

        public bool HasRelationship(string relationshipKey)
        {
            Validate();
            if (string.IsNullOrEmpty(relationshipKey))
                throw ExceptionsHelper.GetStringArgumentException("relationshipKey", relationshipKey);

            return _relatedContexts != null && _relatedContexts.ContainsKey(relationshipKey);
        }

        public bool HasPropertyOverride(string propOverFullName)
        {
            Validate();
            if (string.IsNullOrEmpty(propOverFullName))
                throw ExceptionsHelper.GetStringArgumentException("propOverFullName", propOverFullName);

            return _overrides != null && _overrides.ContainsKey(propOverFullName);
        }

        // PropertyContexts has specifics for this method
        public IProperty GetValue(string propLocator, PropertyNotFoundAction actionIfPropertyNotFound, bool parseValue)
        {
            // Resolves a locator, applies an override held by this context and optionally parses
            // the value. Example: on context "app" with child "db", the locator "\db:conn.timeout"
            // goes to db, reads property conn and then its sub-property timeout, and then looks in
            // app's overrides for that property's full name.
            Validate();

            IProperty prop = null;

            using (ThreadContext.Stacks[PropertyContextManager.LOG_STACK_NAME].Push(Name))
            {
                if (string.IsNullOrEmpty(propLocator))
                    throw ExceptionsHelper.GetStringArgumentException("propLocator", propLocator);

                // The locator's overall shape is checked before any navigation, so a malformed
                // locator throws InvalidStringArgumentException instead of being partly resolved.
                if (!Regex.IsMatch(propLocator, IPropertyContainerExtensions.PROPERTY_LOCATOR_FULL_REGEX))
                    throw new InvalidStringArgumentException("propLocator", propLocator, IPropertyContainerExtensions.PROPERTY_LOCATOR_FULL_REGEX);

                if (PropertyContextManager.Logger.IsDebugEnabled)
                    PropertyContextManager.Logger.DebugFormat("Parsing locator: {0}", propLocator);

                // numberOfHops counts the frames NavigateToContext pushed without disposing them.
                // The finally block pops exactly that many, so the stack is back to this method's
                // own push even when the lookup throws.
                int numberOfHops = 0;
                try
                {
                    // try to get property from the property context where locator was found
                    // format yyyy:zzzz where "yyyy" is the path of properties it and "xxxx" its the access for 
                    if (propLocator.IndexOf(':') > -1)
                    {
                        // Only the first two pieces are used: the text before the first colon is
                        // the context path, and the text up to the next colon is the property
                        // path.
                        string[] ctxAndPropSwitchValues = propLocator.Split(':');
                        string propNavigationSwitch = ctxAndPropSwitchValues[1];
                        string ctxNavigationSwitch = ctxAndPropSwitchValues[0];

                        PropertyContextNavigationResult ctxNavResult = NavigateToContext(ctxNavigationSwitch);
                        numberOfHops = ctxNavResult.NumberOfHops;

                        // A failed navigation leaves prop null, and a null prop is sent to
                        // ProcessPropertyNotFound below.
                        if (ctxNavResult.ContextFound != null)
                        {
                            prop = ctxNavResult.ContextFound.GetValueFromContextInternalList(propNavigationSwitch);
                        }
                    }
                    else
                    {
                        // otherwise, locator will be parsed from current context properties list.
                        prop = GetValueFromContextInternalList(propLocator);
                    }

                    // Try to find override in THIS instance.
                    if (prop != null && prop.Context != this)
                    {
                        // Overrides are checked only for properties owned by another context; a
                        // property from this context's own list is returned as found. The
                        // overrides searched belong to this context, where the lookup started, not
                        // to the context navigated to.
                        prop = TryToGetOverride(prop, prop.GetFullName(), prop.GetFullNameWithAlias());
                    }
                }
                finally
                {
                    // The hop frames are popped here, before parsing, so parsing and the not-found
                    // handling log under this context's single frame.
                    for (int i = 0; i < numberOfHops; i++)
                    {
                        ThreadContext.Stacks[PropertyContextManager.LOG_STACK_NAME].Pop();
                    }
                }

                if (prop != null)
                {
                    if (parseValue)
                    {
                        // Parsing runs in the found property's own Context: for an override that
                        // is this context, and for a plain property it is the context the property
                        // lives in.
                        prop.Context.ParseValue(prop, actionIfPropertyNotFound);

                        if (PropertyContextManager.Logger.IsDebugEnabled)
                            PropertyContextManager.Logger.DebugFormat("Locator \"{0}\" parsed value: {1}", propLocator, prop.ParsedValue);
                    }
                    else
                    {
                        if (PropertyContextManager.Logger.IsDebugEnabled)
                            PropertyContextManager.Logger.DebugFormat("Locator \"{0}\" value: {1}", propLocator, prop.Value);
                    }
                }
                else
                {
                    // Depending on actionIfPropertyNotFound this may throw; if it returns, the
                    // method returns null.
                    PropertyContextManager.ProcessPropertyNotFound(propLocator, actionIfPropertyNotFound);
                }

                return prop;
            }
        }

        /// <summary>
        /// Starts from the original property and replaces it with this context's override under the
        /// plain full name, if one exists. If neither key matches, the original is returned
        /// unchanged.
        /// </summary>
        public IProperty TryToGetOverride(IProperty original, string propFullName, string propFullNameAlias)
        {
            using (ThreadContext.Stacks[PropertyContextManager.LOG_STACK_NAME].Push(Name))
            {
                if (PropertyContextManager.Logger.IsDebugEnabled)
                    PropertyContextManager.Logger.DebugFormat("Looking for override \"{0}\" or \"{1}\"...", propFullName, propFullNameAlias);

                IProperty prop = original;

                if (HasPropertyOverride(propFullName))
                {
                    if (PropertyContextManager.Logger.IsDebugEnabled)
                        PropertyContextManager.Logger.DebugFormat("Found override \"{0}\"!", propFullName);

                    prop = GetPropertyOverride(propFullName);
                }

                // The alias key is tried second, so when both keys exist the alias-qualified
                // override wins over the plain one. The alias key is skipped when the original's
                // context has no Alias.
                if (!string.IsNullOrEmpty(original.Context.Alias) && HasPropertyOverride(propFullNameAlias))
                {
                    if (PropertyContextManager.Logger.IsDebugEnabled)
                        PropertyContextManager.Logger.DebugFormat("Found override \"{0}\"!", propFullNameAlias);

                    prop = GetPropertyOverride(propFullNameAlias);
                }

                return prop;
            }
        }

        /// <summary>
        /// Handles a property found by SearchProperty: a null prop throws ArgumentNullException.
        /// The value is parsed in this context, not in prop.Context as GetValue does.
        /// </summary>
        internal void ProcessSearchResult(string propLocator, IProperty prop, PropertyNotFoundAction actionIfPropertyNotFound)
        {
            if (prop == null)
                throw new ArgumentNullException("prop");

            if (PropertyContextManager.Logger.IsDebugEnabled)
            {
                if (!string.IsNullOrEmpty(prop.Value))
                {
                    PropertyContextManager.Logger.DebugFormat("Found property \"{0}\" with value: {1}", propLocator, prop.Value);
                }
                else
                {
                    PropertyContextManager.Logger.DebugFormat("Found property \"{0}\" but it has no value!", propLocator);
                }
            }

            // actionIfPropertyNotFound is passed on to ParseValue, which decides what happens to
            // references that cannot be resolved inside the value.
            this.ParseValue(prop, actionIfPropertyNotFound);
        }

        private static void ProcessContextNotFound(string ctxLocator, PropertyNotFoundAction actionIfPropertyNotFound)
        {
            // Only ThrowError and Log are handled. ThrowError logs and throws ArgumentException,
            // Log only logs, and any other action throws NotSupportedException, so GetContext
            // returns null only under Log.
            switch (actionIfPropertyNotFound)
            {
                case PropertyNotFoundAction.ThrowError:
                    if (PropertyContextManager.Logger.IsErrorEnabled) PropertyContextManager.Logger.Error(PropertyContextManager.GetContextNotFoundMessage(ctxLocator));
                    throw new ArgumentException(PropertyContextManager.GetContextNotFoundMessage(ctxLocator));
                case PropertyNotFoundAction.Log:
                    if (PropertyContextManager.Logger.IsErrorEnabled) PropertyContextManager.Logger.Error(PropertyContextManager.GetContextNotFoundMessage(ctxLocator));
                    break;
                default:
                    throw new NotSupportedException(string.Format("The PropertyNotFoundAction \"{0}\" its not supported!", actionIfPropertyNotFound));
            }
        }

        /// <summary>
        /// Returns null for an unknown name instead of throwing, unlike GetChildContext and
        /// GetRelationship.
        /// </summary>
        public PropertyOverride GetPropertyOverride(string overrideName)
        {
            PropertyOverride propOver = null;
            if (_overrides != null)
                _overrides.TryGetValue(overrideName, out propOver);

            return propOver;
        }

        public int GetPropertiesOverridesCount()
        {
            return _overrides != null ? _overrides.Count : 0;
        }

        /// <summary>
        /// Resolves a locator the same way as GetValue but skips its checks. It does not call
        /// Validate, does not check the locator's shape, pushes no frame for this context, and
        /// neither parses the value nor handles a missing property; a miss simply returns null. The
        /// hop frames pushed during navigation are still popped in the finally block.
        /// </summary>
        public IProperty SearchProperty(string propLocator, PropertyNotFoundAction actionIfPropertyNotFound)
        {
            int numberOfHops = 0;

            try
            {
                IProperty prop = null;

                // try to get property from the property context where locator was found
                // format yyyy:zzzz where "yyyy" is the path of properties it and "xxxx" its the access for 
                if (propLocator.IndexOf(':') > -1)
                {
                    string[] ctxAndPropSwitchValues = propLocator.Split(':');
                    string propNavigationSwitch = ctxAndPropSwitchValues[1];
                    string ctxNavigationSwitch = ctxAndPropSwitchValues[0];

                    PropertyContextNavigationResult ctxNavigationResult = NavigateToContext(ctxNavigationSwitch);
                    numberOfHops = ctxNavigationResult.NumberOfHops;

                    if (ctxNavigationResult.ContextFound != null)
                    {
                        prop = ctxNavigationResult.ContextFound.GetValueFromContextInternalList(propNavigationSwitch);
                    }
                }
                else
                {
                    // otherwise, locator will be parsed from current context properties list.
                    prop = GetValueFromContextInternalList(propLocator);
                }

                // Try to find override in THIS instance.
                if (prop != null && prop.Context != this)
                {
                    // Only the plain full name is tried here; TryToGetOverride in GetValue also
                    // tries the alias-qualified name.
                    if (HasPropertyOverride(prop.GetFullName()))
                    {
                        prop = GetPropertyOverride(prop.GetFullName());
                    }
                }

                return prop;
            }
            finally
            {
                for (int i = 0; i < numberOfHops; i++)
                {
                    ThreadContext.Stacks[PropertyContextManager.LOG_STACK_NAME].Pop();
                }
            }
        }

        /// <summary>
        /// Walks the locator's segments starting from this context and stops as soon as ctx becomes
        /// null. Moves along parent, child and related links push a frame and count a hop; staying
        /// in place or entering an included context counts nothing. Example: from context c whose
        /// parent p has child b, "^\b" moves to p (hop 1), then "\" takes "b" and moves to b (hop
        /// 2), giving b with NumberOfHops 2.
        /// </summary>
        private PropertyContextNavigationResult NavigateToContext(string ctxLocator)
        {
            Validate();

            if (string.IsNullOrEmpty(ctxLocator))
                throw ExceptionsHelper.GetStringArgumentException("ctxLocator", ctxLocator);

            PropertyContext ctx = this;

            PropertyContextNavigationResult navResult = new PropertyContextNavigationResult();

            MatchCollection ctxSegmentsMatches = Regex.Matches(ctxLocator, CONTEXT_NAME_SEGMENTS_REGEX);

            // ctxFound starts false, so a locator whose only segment fails, or a lone "!" with a
            // non-matching alias, yields no ContextFound.
            bool ctxFound = false;

            int countMatches = ctxSegmentsMatches.Count;

            for (int segmentIdx = 0; segmentIdx < countMatches && ctx != null; segmentIdx++)
            {
                string ctxSegmentSwitchValue = ctxSegmentsMatches[segmentIdx].Value;

                if (PropertyContextManager.Logger.IsDebugEnabled)
                    PropertyContextManager.Logger.DebugFormat("Parsing context locator segment \"{0}\".", ctxSegmentSwitchValue);

                if (ctxSegmentSwitchValue.Equals(NAVIGATE_TO_PARENT_STR))
                {
                    if (ctx.ParentContext != null)
                    {
                        if (PropertyContextManager.Logger.IsDebugEnabled)
                            PropertyContextManager.Logger.DebugFormat("Changing to parent context \"{0}\".", ctx.ParentContext.Name);

                        ctx = ctx.ParentContext;

                        // This Push is not disposed here; the frame stays until the caller pops
                        // NumberOfHops frames, which is why every push comes with a hop increment.
                        ThreadContext.Stacks[PropertyContextManager.LOG_STACK_NAME].Push(NAVIGATE_TO_PARENT_STR + ctx.Name);

                        ++navResult.NumberOfHops;

                        ctxFound = true;
                    }
                    else
                    {
                        // At a root context "^" has nowhere to go, so ctx becomes null and the
                        // walk ends.
                        if (PropertyContextManager.Logger.IsDebugEnabled) PropertyContextManager.Logger.Debug("There is no parent context, maintaining current");
                        ctx = null;
                    }
                }
                else if (ctxSegmentSwitchValue.Equals(NAVIGATE_TO_CHILD_STR))
                {
                    // "\" consumes the next match as the child name, so the loop index moves past
                    // both tokens of the pair.
                    ++segmentIdx;
                    string childCtxSearchName = ctxSegmentsMatches[segmentIdx].Value;
                    if (ctx.HasChildContext(childCtxSearchName))
                    {
                        if (PropertyContextManager.Logger.IsDebugEnabled)
                            PropertyContextManager.Logger.DebugFormat("Changing to child context \"{0}\".", childCtxSearchName);

                        ctx = ctx.GetChildContext(childCtxSearchName);

                        ThreadContext.Stacks[PropertyContextManager.LOG_STACK_NAME].Push(NAVIGATE_TO_CHILD_STR + ctx.Name);

                        ++navResult.NumberOfHops;

                        ctxFound = true;
                    }
                    else
                    {
                        if (PropertyContextManager.Logger.IsDebugEnabled)
                            PropertyContextManager.Logger.DebugFormat("Could not find child context \"{0}\".", childCtxSearchName);

                        ctx = null;
                    }
                }
                else if (ctxSegmentSwitchValue.Equals(NAVIGATE_TO_RELATED_STR))
                {
                    ++segmentIdx;
                    string relationshipKey = ctxSegmentsMatches[segmentIdx].Value;
                    if (ctx.HasRelationship(relationshipKey))
                    {
                        if (PropertyContextManager.Logger.IsDebugEnabled)
                            PropertyContextManager.Logger.DebugFormat("Changing to related context \"{0}\".", relationshipKey);

                        ctx = ctx.GetRelationship(relationshipKey);

                        ThreadContext.Stacks[PropertyContextManager.LOG_STACK_NAME].Push(NAVIGATE_TO_RELATED_STR + ctx.Name);

                        ++navResult.NumberOfHops;

                        ctxFound = true;
                    }
                    else
                    {
                        if (PropertyContextManager.Logger.IsDebugEnabled)
                            PropertyContextManager.Logger.DebugFormat("Could not find related context \"{0}\"!", relationshipKey);

                        ctx = null;
                    }
                }
                else if (ctxSegmentSwitchValue.Equals(NAVIGATE_TO_ALIAS_STR))
                {
                    // "!alias" never moves. It succeeds only when the alias equals the current
                    // context's Alias; a mismatch leaves ctx and ctxFound as they were, and later
                    // segments still run.
                    ++segmentIdx;
                    string alias = ctxSegmentsMatches[segmentIdx].Value;
                    if (Object.Equals(alias, ctx.Alias))
                    {
                        ctxFound = true;
                    }
                }
                else if (ctxSegmentSwitchValue.Equals(NAVIGATE_TO_CURRENT_STR)
                        ||
                        ctxSegmentSwitchValue.Equals(ctx.Name)
                    )
                {
                    // A segment equal to "." or to the current context's own name keeps ctx. For
                    // example, on context "app" both "." and "app" stay at app.
                    if (PropertyContextManager.Logger.IsDebugEnabled) PropertyContextManager.Logger.Debug("Maintaining current context.");
                    ctxFound = true;
                }
                else if (ctx.HasIncludedContext(ctxSegmentSwitchValue))
                {
                    // Included contexts are entered without a log frame or a hop count, so the
                    // callers' finally blocks pop nothing for this step.
                    ctx = ctx.GetIncludedContext(ctxSegmentSwitchValue);

                    if (PropertyContextManager.Logger.IsDebugEnabled)
                        PropertyContextManager.Logger.DebugFormat("Changing to included context \"{0}\".", ctx.GetFullName());

                    ctxFound = true;
                } 
                else
                {
                    // Any other token ends the walk with no context.
                    ctx = null;
                }
            }

            // If an earlier segment succeeded and a later one failed, ctx is null here, so
            // ContextFound stays null.
            if (ctxFound)
            {
                navResult.ContextFound = ctx;
            }

            return navResult;
        }

        /// <summary>
        /// Gets a context instance.
        /// </summary>
        /// <param name="ctxLocator">A instructions string.</param>
        /// <returns>An instance of a context that satisfies the instructions given.</returns>
        public IPropertyContext GetContext(string ctxLocator, PropertyNotFoundAction actionIfNotFound)
        {
            // The locator is rejected before Validate. The method navigates, pops the hop frames
            // and passes a miss to ProcessContextNotFound, which throws under ThrowError; only
            // under Log does it return null.
            if (string.IsNullOrEmpty(ctxLocator)) throw ExceptionsHelper.GetStringArgumentException("ctxLocator", ctxLocator);

            Validate();

            using (ThreadContext.Stacks[PropertyContextManager.LOG_STACK_NAME].Push(Name))
            {

                IPropertyContext ctx = null;
                int numberOfHops = 0;

                try
                {
                    PropertyContextNavigationResult result = NavigateToContext(ctxLocator);
                    ctx = result.ContextFound;
                    numberOfHops = result.NumberOfHops;

                    if (ctx == null)
                    {
                        ProcessContextNotFound(ctxLocator, actionIfNotFound);
                    }
                }
                finally
                {
                    for (int i = 0; i < numberOfHops; i++)
                    {
                        ThreadContext.Stacks[PropertyContextManager.LOG_STACK_NAME].Pop();
                    }
                }

                return ctx;
            }
        }

        /// <summary>
        /// The explicit IPropertyContainer.Switch hands over to GetContext, so container-level
        /// callers get the same locator navigation.
        /// </summary>
        IPropertyContainer IPropertyContainer.Switch(string containerLocator, PropertyNotFoundAction actionIfNotFound)
        {
            return GetContext(containerLocator, actionIfNotFound);
        }

        /// <summary>
        /// Throws when the name is absent. NavigateToContext calls HasIncludedContext first and so
        /// avoids this.
        /// </summary>
        public PropertyContext GetIncludedContext(string includedCtxName)
        {
            Validate();

            if (string.IsNullOrEmpty(includedCtxName))
                throw ExceptionsHelper.GetStringArgumentException("includedCtxName", includedCtxName);

            PropertyContext includedCtx = null;
            if (_includedContexts == null || !_includedContexts.TryGetValue(includedCtxName, out includedCtx))
                throw new ArgumentException(GetIncludedContextNotFoundMessage(includedCtxName));

            return includedCtx;
        }

        /// <summary>
        /// Finds the property named by a plain or dotted path in this context only. No override
        /// lookup or parsing happens here; GetValue and SearchProperty do that afterwards.
        /// </summary>
        private IProperty GetValueFromContextInternalList(string propName)
        {
            Property prop = null;

            if (PropertyContextManager.Logger.IsDebugEnabled)
                PropertyContextManager.Logger.DebugFormat("Looking for property \"{0}\"", propName);

            if (propName.IndexOf('.') > -1)
            {
                // A dotted name walks nested properties: "db.conn.timeout" reads db from this
                // context, then conn inside db, then timeout inside conn. The walk stops with null
                // at the first missing level.
                string[] innerProps = propName.Split('.'); // Property group.
                Property lastProp = GetProperty(innerProps[0]);
                for (int i = 1; i < innerProps.Length && lastProp != null; i++)
                {
                    lastProp = lastProp.GetProperty(innerProps[i]);
                }
                prop = lastProp;
            }
            else
            {
                prop = GetProperty(propName);
            }

            IProperty valueOwner = prop as IProperty;
            // A found object that is not an IProperty throws instead of being returned.
            if (prop != null && valueOwner == null)
            {
                throw new ArgumentException(@"The property ""{0}"" does not implement IValueOwner! Maybe its a PropertyGroup...");
            }

            return prop;
        }

        /// <summary>
        /// Throws when the child is absent; callers that may miss should check with HasChildContext
        /// first.
        /// </summary>
        public PropertyContext GetChildContext(string childCtxName)
        {
            Validate();

            if (string.IsNullOrEmpty(childCtxName))
                throw ExceptionsHelper.GetStringArgumentException("childCtxName", childCtxName);

            PropertyContext childCtx = null;
            if (_childContexts == null || !_childContexts.TryGetValue(childCtxName, out childCtx))
                throw CreateChildInstanceNotFoundException(childCtxName);

            return childCtx;
        }

        /// <summary>
        /// Does not call Validate, and gives 0 when no child was ever added.
        /// </summary>
        public int GetChildContextsCount()
        {
            return (_childContexts != null ? _childContexts.Count : 0);
        }

        /// <summary>
        /// Returns null, not an empty string, when there are no children; otherwise the names are
        /// joined with "," in the dictionary's enumeration order.
        /// </summary>
        public string GetChildContextsNames()
        {
            Validate();

            string childCtxs = null;
            using (ThreadContext.Stacks[PropertyContextManager.LOG_STACK_NAME].Push(Name))
            {
                if (PropertyContextManager.Logger.IsDebugEnabled) PropertyContextManager.Logger.Debug("Getting child contexts names...");

                if (GetChildContextsCount() > 0)
                {
                    childCtxs = _childContexts.Values.ToDelimitedString(",", ctx => ctx.Name);
                }

                if (PropertyContextManager.Logger.IsDebugEnabled) PropertyContextManager.Logger.DebugFormat("Child contexts names : {0}", childCtxs);
            }

            return childCtxs;
        }

        /// <summary>
        /// Same as GetChildContextsNames but lists each child's GetFullName, and also returns null
        /// when there are no children.
        /// </summary>
        public string GetChildContextsFullNames()
        {
            Validate();

            string childCtxs = null;
            using (ThreadContext.Stacks[PropertyContextManager.LOG_STACK_NAME].Push(Name))
            {
                if (PropertyContextManager.Logger.IsDebugEnabled) PropertyContextManager.Logger.Debug("Getting child contexts full names...");

                if (GetChildContextsCount() > 0)
                {
                    childCtxs = _childContexts.Values.ToDelimitedString(",", ctx => ctx.GetFullName());
                }

                if (PropertyContextManager.Logger.IsDebugEnabled) PropertyContextManager.Logger.DebugFormat("Child contexts full names : {0}", childCtxs);
            }

            return childCtxs;
        }

        /// <summary>
        /// Throws when the key is absent; NavigateToContext checks HasRelationship first.
        /// </summary>
        public PropertyContext GetRelationship(string relationshipKey)
        {
            Validate();

            if (string.IsNullOrEmpty(relationshipKey))
                throw ExceptionsHelper.GetStringArgumentException("relationshipKey", relationshipKey);

            PropertyContext relatedCtx = null;

            if (_relatedContexts == null || !_relatedContexts.TryGetValue(relationshipKey, out relatedCtx))
                throw CreateRelatedContextInstanceNotFoundException(relationshipKey);

            return relatedCtx;
        }

        /// <summary>
        /// Validation covers only the name. Nearly every member calls it first, so a context with a
        /// missing or malformed name rejects most operations.
        /// </summary>
        public void Validate()
        {
            ValidateName();
        }

        // internal
        private void ValidateName()
        {
            // ensure
            string name = _nameProp.Value;
            // An empty name throws through GetStringException before the pattern is tried.
            // Example: "app.db_1" passes NAME_FULL_REGEX, while "my-ctx" fails because '-' is not
            // an allowed character.
            if (string.IsNullOrEmpty(name))
                throw ExceptionsHelper.GetStringException("context instance name", name);

            Match nameSegmentMatch = Regex.Match(name, NAME_FULL_REGEX);
            if (!nameSegmentMatch.Success)
                throw new InvalidStringException("context instance name", name, NAME_FULL_REGEX);
        }

        /// <summary>
        /// Checks that the child exists, then clears its parent link and removes it from this
        /// context.
        /// </summary>
        public void RemoveChildContext(string childCtxName)
        {
            Validate();

            using (ThreadContext.Stacks[PropertyContextManager.LOG_STACK_NAME].Push(Name))
            {
                if (string.IsNullOrEmpty(childCtxName))
                    throw ExceptionsHelper.GetStringArgumentException("childCtxName", childCtxName);

                if (!HasChildContext(childCtxName))
                    throw CreateChildInstanceNotFoundException(childCtxName);

                if (PropertyContextManager.Logger.IsDebugEnabled)
                    PropertyContextManager.Logger.DebugFormat("Removing child context \"{0}\"", childCtxName);

                PropertyContext ctx = GetChildContext(childCtxName);

                // Clearing the parent link is what lets the child be passed to AddChildContext on
                // another context afterwards.
                ctx.ParentContext = null;

                _childContexts.Remove(childCtxName);
            }
        }

        /// <summary>
        /// Drops only the key; the related context keeps its own links and parent.
        /// </summary>
        public void RemoveRelationship(string relationshipKey)
        {
            Validate();

            using (ThreadContext.Stacks[PropertyContextManager.LOG_STACK_NAME].Push(Name))
            {
                if (string.IsNullOrEmpty(relationshipKey))
                    throw ExceptionsHelper.GetStringArgumentException("relationshipKey", relationshipKey);

                if (!HasRelationship(relationshipKey))
                    throw CreateRelatedContextInstanceNotFoundException(relationshipKey);

                if (PropertyContextManager.Logger.IsDebugEnabled)
                    PropertyContextManager.Logger.DebugFormat("Removing relationship \"{0}\"", relationshipKey);

                _relatedContexts.Remove(relationshipKey);
            }
        }

        // Internal
        private static ArgumentException CreateRelatedContextInstanceNotFoundException(string relationshipKey)
        {
            // Static because the message needs only the key.
            return new ArgumentException(string.Format("The relationship \"{0}\" was not found!", relationshipKey));
        }

        private Exception CreateChildInstanceNotFoundException(string childCtxName)
        {
            return new ArgumentException(string.Format("The child PropertyContext instance \"{0}\" was not found!", childCtxName));
        }

        /// <summary>
        /// Removes the entry only; the included context keeps its own parent and links.
        /// </summary>
        public void RemoveIncludedContext(string includedCtxName)
        {
            Validate();

            using (ThreadContext.Stacks[PropertyContextManager.LOG_STACK_NAME].Push(Name))
            {
                if (string.IsNullOrEmpty(includedCtxName))
                    throw ExceptionsHelper.GetStringArgumentException("includedCtxName", includedCtxName);

                if (!HasIncludedContext(includedCtxName))
                    throw new ArgumentException(GetIncludedContextNotFoundMessage(includedCtxName));

                if (PropertyContextManager.Logger.IsDebugEnabled)
                    PropertyContextManager.Logger.DebugFormat("Excluding context \"{0}\"...", includedCtxName);

                _includedContexts.Remove(includedCtxName);
            }
        }

        // Internal
        private string GetIncludedContextNotFoundMessage(string includedCtxName)
        {
            return string.Format("The included context \"{0}\" was not found!", includedCtxName);
        }

        /// <summary>
        /// Reads and validates the definition, converts it to a context, then merges an optional
        /// override file. Any validation failure throws an Exception that points to the log, so no
        /// partly built context is returned.
        /// </summary>
        public static PropertyContext Deserialize(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
                throw ExceptionsHelper.GetStringArgumentException("filePath", filePath);

            if (!File.Exists(filePath))
                throw new FileNotFoundException(string.Format("The \"{0}\" PropertyContext instance file was not found!", filePath));

            if (PropertyContextManager.Logger.IsInfoEnabled)
                PropertyContextManager.Logger.InfoFormat("Deserializing PropertyContext instance file \"{0}\" ...", filePath);

            XmlSerializer serializer = new XmlSerializer(typeof(PropertyContextDefinition));
            PropertyContextDefinition pCtxDef = null;

            // DTDs are ignored and no XmlResolver is set, so the reader fetches no external
            // resources named in the file. The same settings and serializer are reused for the
            // override file.
            XmlReaderSettings readerSettings = new XmlReaderSettings();
            readerSettings.DtdProcessing = DtdProcessing.Ignore;
            readerSettings.XmlResolver = null;

            using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            using (XmlReader reader = XmlReader.Create(fs, readerSettings))
            {
                pCtxDef = (PropertyContextDefinition)serializer.Deserialize(reader);
            }

            bool validationFail = false;

            ValidationResult validationRes = pCtxDef.Validate();
            // LogValidationMessages is treated as returning true when validation failed; its
            // messages go to the log before the Exception below is thrown.
            validationFail = ValidationHelper.LogValidationMessages(PropertyContextManager.Logger, validationRes, PropertyContextManager.LOG_STACK_NAME);

            if (!validationFail)
            {
                if (PropertyContextManager.Logger.IsDebugEnabled)
                    PropertyContextManager.Logger.DebugFormat("Converting context \"{0}\"...", pCtxDef.Name);

                PropertyContext ctx = pCtxDef.Convert();

                if (PropertyContextManager.Logger.IsInfoEnabled)
                    PropertyContextManager.Logger.InfoFormat("Deserialized PropertyContext instance file \"{0}\" successfully!", filePath);

                // The override file sits beside the main file with ".over" appended to the full
                // path, for example "app.xml" pairs with "app.xml.over". It is optional and read
                // only after the main definition has converted.
                string overrideFile = filePath + ".over";
                if (File.Exists(overrideFile))
                {
                    if (PropertyContextManager.Logger.IsInfoEnabled)
                        PropertyContextManager.Logger.InfoFormat("Deserializing override file \"{0}\"...", overrideFile);

                    PropertyContextDefinition ctxOverDef = null;
                    using (FileStream fs = new FileStream(overrideFile, FileMode.Open, FileAccess.Read, FileShare.Read))
                    using (XmlReader reader = XmlReader.Create(fs, readerSettings))
                    {
                        ctxOverDef = (PropertyContextDefinition)serializer.Deserialize(reader);
                    }

                    validationRes = ctxOverDef.Validate();
                    validationFail = ValidationHelper.LogValidationMessages(PropertyContextManager.Logger, validationRes, PropertyContextManager.LOG_STACK_NAME);

                    if (!validationFail)
                    {
                        AddObjectsFromOverrideFile(ctx, ctxOverDef);
                    }
                    else
                    {
                        // An invalid override file makes the whole call throw, even though the
                        // main context was already built.
                        throw new Exception(string.Format(@"The override file ""{0}"" has validation errors! Check the log for details.", overrideFile));
                    }
                }

                return ctx;
            }
            else
                throw new Exception(string.Format(@"The file ""{0}"" has validation errors! Check the log for details.", filePath));
        }

        /// <summary>
        /// Merges an override definition into an existing context and recurses into child contexts
        /// that already exist by name. Each property replaces the one with the same name, or is
        /// added if none exists. Overrides are added with replace=true, and child definitions with
        /// no match are converted and attached as new children.
        /// </summary>
        private static void AddObjectsFromOverrideFile(PropertyContext ctx, PropertyContextDefinition ctxDef)
        {
            if (ctxDef.Properties != null && ctxDef.Properties.Count > 0)
            {
                using (ThreadContext.Stacks[PropertyContextManager.LOG_STACK_NAME].Push(ctx.Name))
                {
                    foreach (PropertyDefinition propDef in ctxDef.Properties)
                    {
                        Property prop = propDef.Convert(PropertyContextManager.Logger);

                        // Under AppendProperties the existing property's sub-properties are copied
                        // into the new one before it replaces the old. For example, an existing
                        // "db" with host and port, overridden by a "db" holding timeout, ends up
                        // holding timeout, host and port.
                        if (propDef.OverrideFileMode == OverrideFileMode.AppendProperties)
                        {
                            Property propInstance = ctx.GetProperty(propDef.Name);

                            if (propInstance != null && propInstance.GetPropertiesCount() > 0)
                            {
                                foreach (KeyValuePair<string, Property> kvp in propInstance.Properties)
                                {
                                    prop.AddProperty(kvp.Value);
                                }
                            }
                        }

                        ctx.AddProperty(prop, true);
                    }
                }
            }

            if (ctxDef.Overrides != null && ctxDef.Overrides.Count > 0)
            {
                foreach (PropertyOverrideDefinition overDef in ctxDef.Overrides)
                {
                    PropertyOverride over = overDef.Convert(PropertyContextManager.Logger);

                    ctx.AddPropertyOverride(over, true);
                }
            }

            if (ctxDef.ChildContexts != null && ctxDef.ChildContexts.Count > 0)
            {
                foreach (PropertyContextDefinition childCtxDef in ctxDef.ChildContexts)
                {
                    PropertyContext childCtx = null;

                    // An existing child is merged in place, so its own properties, overrides and
                    // descendants stay except where the override definition names them.
                    if (ctx.HasChildContext(childCtxDef.Name))
                    {
                        using (ThreadContext.Stacks[PropertyContextManager.LOG_STACK_NAME].Push(ctx.Name))
                        {
                            if (PropertyContextManager.Logger.IsDebugEnabled)
                            {
                                PropertyContextManager.Logger.DebugFormat("Overriding child context \"{0}\"...", childCtxDef.Name);
                            }

                            childCtx = ctx.GetChildContext(childCtxDef.Name);

                            AddObjectsFromOverrideFile(childCtx, childCtxDef);
                        }
                    }
                    else
                    {
                        // A new child goes through AddChildContext, which validates it and sets
                        // its parent to ctx.
                        ctx.AddChildContext(childCtxDef.Convert());
                    }
                }
            }
        }

        /// <summary>
        /// Shows the full name, so logs and debugger views identify the context by its place in the
        /// tree.
        /// </summary>
        public override string ToString()
        {
            return this.GetFullName();
        }
    }
}
