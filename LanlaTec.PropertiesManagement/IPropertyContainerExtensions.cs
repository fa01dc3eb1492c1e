/*
 * Resolves property references embedded in text and in property values against a container.
 * ParseValue on an IProperty turns its raw Value into ParsedValue. While it runs, thread-static
 * state records which properties are still being resolved, so a property that reaches itself again
 * through its references is reported as a cycle. The string overloads replace [locator]
 * placeholders first and ${locator} placeholders second. Each placeholder is looked up through
 * GetValue with parsing on, which re-enters ParseValue for the referenced property and so resolves
 * references recursively.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using LanlaTec.Common.Collections;

namespace LanlaTec.PropertiesManagement
{
    public static class IPropertyContainerExtensions
    {
        /// <summary>
        /// Per-thread set of full names of properties currently being resolved, null outside any
        /// ParseValue(IProperty) call; being thread-static keeps resolutions on different threads
        /// from seeing each other's entries.
        /// </summary>
        [ThreadStatic] private static HashSet<string> _propertiesBeingParsedHash = null;
        /// <summary>
        /// The same names in the order resolution reached them, kept so the circular-reference
        /// error can show the chain.
        /// </summary>
        [ThreadStatic] private static List<string> _propertiesBeingParsedSequence = null;

        /// <summary>
        /// Composed locator: an optional holder name followed by '|' (the related-stack prefix
        /// PropertyContextStack follows), an optional context part ending in ':', then a name with
        /// optional '.'-separated segments.
        /// </summary>
        public static readonly string PROPERTY_LOCATOR_REGEX =
            string.Format(@"({2}\|)?((\!?{0}|{0}?([\^\.]|([\\\>]{1}))+):)?{0}(\.{1})*",
                          PropertyContext.NAME_GROUPED_REGEX,
                          PropertyContext.NAME_REGEX,
                          PropertiesHolder.NAME_REGEX);

        /// <summary>
        /// Group 1 is the locator inside the square brackets.
        /// </summary>
        public static readonly string INNER_PROPERTY_LOCATOR_REGEX =
            @"\[(" + IPropertyContainerExtensions.PROPERTY_LOCATOR_REGEX + @")\]";

        public static readonly string PROPERTY_LOCATOR_FULL_REGEX =
            String.Format(@"^{0}$", IPropertyContainerExtensions.PROPERTY_LOCATOR_REGEX);

        /// <summary>
        /// The doubled braces are string.Format escapes for literal braces; group 1 is the locator
        /// inside ${...}.
        /// </summary>
        public static readonly string PROPERTY_VALUE_REFERENCE_REGEX =
            String.Format(@"\$\{{({0})\}}", IPropertyContainerExtensions.PROPERTY_LOCATOR_REGEX);

        /// <summary>
        /// Defaults to throwing when the property is missing and to returning it already parsed.
        /// </summary>
        public static IProperty GetValue(this IPropertyContainer container, string propLocator)
        {
            if (container == null) throw new ArgumentNullException("container");

            return container.GetValue(propLocator, PropertyNotFoundAction.ThrowError, true);
        }

        public static IProperty GetValue(this IPropertyContainer container, string propLocator, PropertyNotFoundAction actionIfPropertyNotFound)
        {
            if (container == null) throw new ArgumentNullException("container");
            
            return container.GetValue(propLocator, actionIfPropertyNotFound, true);
        }

        public static void ParseValue(this IPropertyContainer container, IProperty valueOwner)
        {
            if (container == null) throw new ArgumentNullException("container");

            if (valueOwner == null) throw new ArgumentNullException("valueOwner");

            container.ParseValue(valueOwner, PropertyNotFoundAction.ThrowError);

        }

        public static void ParseValue(this IPropertyContainer container, IProperty valueOwner, PropertyNotFoundAction actionIfPropertyNotFound)
        {
            if (container == null) throw new ArgumentNullException("container");

            if (valueOwner == null) throw new ArgumentNullException("valueOwner");

            // Only the outermost call on this thread creates the tracking state, and only that
            // call clears it in finally. Nested calls reached through GetValue share it, which is
            // how a cycle is seen across recursion levels.
            var hashCreatedByMe = false;
            if (IPropertyContainerExtensions._propertiesBeingParsedHash == null)
            {
                hashCreatedByMe = true;
                IPropertyContainerExtensions._propertiesBeingParsedHash = new HashSet<string>();
                IPropertyContainerExtensions._propertiesBeingParsedSequence = new List<string>();
            }

            try
            {

                // A cached property that was already parsed is returned untouched; a non-cached
                // one is re-parsed on every call.
                if (!valueOwner.Cache || !valueOwner.WasAlreadyParsed)
                {
                    var propFullName = valueOwner.GetFullName();

                    // Added before the cycle check so that on a cycle the repeated name is listed
                    // last, e.g. a, b, a.
                    IPropertyContainerExtensions._propertiesBeingParsedSequence.Add(propFullName);

                    if (!IPropertyContainerExtensions._propertiesBeingParsedHash.Contains(propFullName))
                    {
                        //we validate if we are dealing with a circular property reference...
                        IPropertyContainerExtensions._propertiesBeingParsedHash.Add(propFullName);

                        // May recurse back here for each referenced property; if one of them leads
                        // back to propFullName, that name is still in the hash and the else branch
                        // throws.
                        valueOwner.ParsedValue = container.ParseValue(valueOwner.Value, actionIfPropertyNotFound);
                        valueOwner.WasAlreadyParsed = true;

                        //...and once parsed it is no longer being parsed.
                        IPropertyContainerExtensions._propertiesBeingParsedHash.Remove(propFullName);
                        IPropertyContainerExtensions._propertiesBeingParsedSequence.Remove(propFullName);
                    }

                    else
                    {
                        var separator = String.Concat(Environment.NewLine, "\t- ");
                        throw new ArgumentException(
                            String.Format(
                                "A circular property reference was detected! The properties evaluation sequence was:{0}{1}",
                                separator,
                                IPropertyContainerExtensions._propertiesBeingParsedSequence.ToDelimitedString(separator)));
                    }

                }
            }
            finally
            {
                // Resetting to null gives the next top-level call on this thread empty state, also
                // after an exception.
                if (hashCreatedByMe)
                {
                    IPropertyContainerExtensions._propertiesBeingParsedHash = null;
                    IPropertyContainerExtensions._propertiesBeingParsedSequence = null;
                }
            }
        }

        public static string ParseValue(this IPropertyContainer container, string value)
        {
            if (container == null) throw new ArgumentNullException("container");

            return container.ParseValue(value, PropertyNotFoundAction.ThrowError);
        }

        /// <summary>
        /// The error flag is discarded, so with a non-throwing action unresolved placeholders just
        /// stay in the text.
        /// </summary>
        public static string ParseValue(this IPropertyContainer container, string value, PropertyNotFoundAction actionIfPropertyNotFound)
        {
            bool hasErrors;
            return container.ParseValue(value, null, actionIfPropertyNotFound, out hasErrors);
        }

        /// <summary>
        /// A non-empty propPrefix is prepended to every locator found; hasErrors reports whether
        /// any placeholder stayed unresolved. Null or empty values come back unchanged.
        /// </summary>
        public static string ParseValue(this IPropertyContainer container, string value, string propPrefix, PropertyNotFoundAction actionIfPropertyNotFound, out bool hasErrors)
        {
            hasErrors = false;
            if (container == null) throw new ArgumentNullException("container");

            if (!String.IsNullOrEmpty(value))
            {
                //First we parse for properties surrounded by brackets [], then we continue with the standard...
                var innerMatches = Regex.Matches(value, IPropertyContainerExtensions.INNER_PROPERTY_LOCATOR_REGEX);
                // Brackets are replaced first, so their resolved text can become part of a ${...}
                // reference matched by the second pass.
                if (innerMatches.Count > 0)
                {
                    if (PropertyContextManager.Logger.IsDebugEnabled)
                        PropertyContextManager.Logger.DebugFormat("Found {0} inner placeholders.", innerMatches.Count);

                    value = container.ParseValue(value, propPrefix, actionIfPropertyNotFound, innerMatches, out hasErrors);
                
                }

                //Save for later...
                var hasErrorsSoFar = hasErrors;

                var matches = Regex.Matches(value, IPropertyContainerExtensions.PROPERTY_VALUE_REFERENCE_REGEX);

                value = container.ParseValue(value, propPrefix, actionIfPropertyNotFound, matches, out hasErrors);

                // The second call resets hasErrors, so an error from the bracket pass is restored
                // here.
                if (hasErrorsSoFar && !hasErrors)
                    hasErrors = true;

            }

            return value;
        }

        /// <summary>
        /// Walks the matches left to right, copying the text between them verbatim and replacing
        /// each placeholder with the named property's ParsedValue. For "a${x}b", the match at index
        /// 1 with length 4 copies "a", appends x's value, sets srcIdx to 5, and "b" is copied after
        /// the loop.
        /// </summary>
        private static string ParseValue(this IPropertyContainer container, string value, string propPrefix, PropertyNotFoundAction actionIfPropertyNotFound, 
            MatchCollection matches, out bool hasErrors)
        {
            hasErrors = false;
            if (matches.Count > 0)
            {
                if (PropertyContextManager.Logger.IsDebugEnabled)
                    PropertyContextManager.Logger.DebugFormat("Parsing value: {0}", value);

                var srcIdx = 0;
                var parsedValue = new StringBuilder();

                foreach (Match match in matches)
                {
                    if (PropertyContextManager.Logger.IsDebugEnabled)
                        PropertyContextManager.Logger.DebugFormat("Parsing placeholder: {0}", match.Value);

                    //first we add the middle...

                    if (match.Index > srcIdx)
                    {
                        parsedValue.Append(value.Substring(srcIdx, match.Index - srcIdx));
                        srcIdx = match.Index;
                    }

                    //parse the property...
                    string propFullName = match.Groups[1].Value;

                    if (!String.IsNullOrEmpty(propPrefix))
                        propFullName = propPrefix + propFullName;

                    var prop = container.GetValue(propFullName, actionIfPropertyNotFound, true);

                    if (prop != null)
                    {
                        parsedValue.Append(prop.ParsedValue);
                    }
                    else
                    {
                        hasErrors = true;
                        // GetValue gave null, so the placeholder is kept as written and the error
                        // flag is raised.
                        parsedValue.Append(match.Value);
                    }

                    // Matches come in order without overlapping, so the next gap starts just past
                    // this placeholder.
                    srcIdx += match.Value.Length;

                }

                //if we have something left at the end of the string, we need to append it...
                if (srcIdx < value.Length)
                {
                    parsedValue.Append(value.Substring(srcIdx));
                }

                value = parsedValue.ToString();

                if (PropertyContextManager.Logger.IsDebugEnabled)
                    PropertyContextManager.Logger.DebugFormat("Parsed value: {0}", value);
            }

            return value;
        }

    }
}
