/*
 * Describes one command-line switch and parses strings such as "/switch=a;b" against it, where '='
 * and ';' are the configured arguments identifier and separator. Parse first tests the whole
 * string against a regex built from the name, shortcut, identifier, separator and declared
 * arguments. A matching string is then split into a Switch, with backslash-escaped identifier and
 * separator characters kept inside values. Each declared ArgumentInfo then parses the value at its
 * position, and those results are collected as inner results while surplus values are flagged.
 * ToString builds the same form in reverse, and the nested NUnit fixture round-trips switches
 * through it and Parse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Patterns.Core.Operations;
using NUnit.Framework;

namespace Clap.Core.ObjectModel {
    public class SwitchInfo : Info {
        #region Constants
        /// <summary>
        /// Placeholder tokens that stand in for escaped identifier and separator characters while
        /// the string is split, so that Split does not cut on them.
        /// </summary>
        private const string ARGUMENTS_IDENTIFIER_REPLACE_STRING = "{ARGUMENTS_IDENTIFIER_REPLACE}";
        private const string ARGUMENTS_SEPARATOR_REPLACE_STRING = "{ARGUMENTS_SEPARATOR_REPLACE}";
        #endregion

        #region Variables
        /// <summary>
        /// Created lazily by the Arguments getter, so readers of that property never see null.
        /// </summary>
        private ArgumentInfoCollection _arguments;
        #endregion

        #region Properties
        /// <summary>
        /// Gets arguments. 
        /// </summary>
        public ArgumentInfoCollection Arguments {
            get {
                if (_arguments == null) {
                    // Double-checked lock on this instance: two threads reading Arguments at once
                    // still end up sharing one collection.
                    lock (this) {
                        if (_arguments == null) {
                            _arguments = new ArgumentInfoCollection();
                        }
                    }
                }
                return _arguments;
            }
        }
        /// <summary>
        /// Gets or sets the arguments identifier.
        /// </summary>
        /// <value>The arguments identifier.</value>
        public Char? ArgumentsIdentifier {
            get;
            set;
        }
        /// <summary>
        /// Gets or sets the arguments separator.
        /// </summary>
        /// <value>The arguments separator.</value>
        public Char? ArgumentsSeparator {
            get;
            set;
        }
        /// <summary>
        /// Gets or sets if this switch can be supplied more than one time.
        /// </summary>
        public bool CanBeSuppliedMoreThanOnce {
            get { return _canBeSuppliedMoreThanOnce; }
            set {
                _canBeSuppliedMoreThanOnce = value;
            }
        }
        /// <summary>
        /// Defaults to true.
        /// </summary>
        private bool _canBeSuppliedMoreThanOnce = true;
        /// <summary>
        /// Gets if this switch expects arguments.
        /// </summary>
        public bool ExpectArguments {
            get {
                // Arguments is never null through its getter, so this is simply a count check.
                return Arguments != null && Arguments.Count > 0;
            }
        }
        /// <summary>
        /// Gets if this switch has required arguments.
        /// </summary>
        public bool HasRequiredArguments {
            get {
                // Needed because RequiredArguments returns null, not an empty collection, when no
                // arguments are declared.
                return RequiredArguments != null && RequiredArguments.Count > 0;
            }
        }
        /// <summary>
        /// Gets or sets if name comparison will match case.
        /// </summary>
        public Boolean? MatchCaseSensitive {
            get;
            set;
        }

        /// <summary>
        /// Gets required arguments
        /// </summary>
        public ArgumentInfoCollection RequiredArguments {
            get {
                // Builds a new filtered collection on every read; adding to the returned
                // collection does not change Arguments.
                ArgumentInfoCollection requiredArgs = null;
                if (Arguments != null && Arguments.Count > 0) {
                    requiredArgs = new ArgumentInfoCollection(from arg in Arguments where arg.IsRequired select arg);
                }
                return requiredArgs;
            }
        }
        /// <summary>
        /// Gets or sets the shortcut for this switch.
        /// </summary>
        public string Shortcut {
            get;
            set;
        }
        #endregion

        #region Constructors
        public SwitchInfo() { }
        public SwitchInfo(String name) : this(name, null) { }
        public SwitchInfo(String name, String shortcut) : this(name, shortcut, false) { }
        public SwitchInfo(String name, String shortcut, Boolean isRequired) : this(name, shortcut, isRequired, null, null) { }
        public SwitchInfo(String name, String shortcut, Boolean isRequired, String description) : this(name, shortcut, isRequired, description, null, null) { }
        public SwitchInfo(String name, String shortcut, Boolean isRequired, Char? argumentsIdentifier, Char? argumentsSeparator) : this(name, shortcut, isRequired, null, argumentsIdentifier, argumentsSeparator) { }
        public SwitchInfo(String name, String shortcut, Boolean isRequired, String description, Char? argumentsIdentifier, Char? argumentsSeparator)
            : base(name, isRequired, description) {
                Shortcut = shortcut;
                ArgumentsIdentifier = argumentsIdentifier;
                ArgumentsSeparator = argumentsSeparator;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Only called after IsPossibleMatch succeeds, so the regex has already ruled out unescaped
        /// identifiers inside argument values. Example with '=' and ';': "/switch=a\;b;c" gives
        /// SwitchString "/switch" and arguments "a;b" and "c".
        /// </summary>
        private Switch CreateSwitchFromString(string str) {
            Switch swt = new Switch();
            // get escaped value
            str = str.Replace("\\" + ArgumentsIdentifier, ARGUMENTS_IDENTIFIER_REPLACE_STRING);
            // Arguments are only split out when an unescaped identifier is present; otherwise the
            // whole string is the switch text.
            if (ArgumentsIdentifier != null && str.IndexOf(ArgumentsIdentifier.Value) > -1) {
                string[] argsStrParts;
                str = str.Replace(@"\" + ArgumentsSeparator.ToString(), ARGUMENTS_SEPARATOR_REPLACE_STRING);
                // Only parts [0] and [1] are used; the regex allows a single unescaped identifier,
                // so a matched string yields at most two parts.
                argsStrParts = str.Split(ArgumentsIdentifier.Value);
                // assure the switch full string
                swt.SwitchString = argsStrParts[0];
                // check for parsed arguments
                if (argsStrParts.Length > 1) {
                    String[] args;
                    // Reading ArgumentsSeparator.Value requires a separator to be set whenever an
                    // identifier and argument text are present.
                    args = argsStrParts[1].Split(ArgumentsSeparator.Value);
                    // parse arguments
                    if (args.Length > 0) {
                        for (int i = 0; i < args.Length; i++) {
                            // Placeholders are turned back into the bare characters, so an
                            // argument value holds ";" rather than "\;".
                            Argument arg = new Argument(args[i].Replace(ARGUMENTS_SEPARATOR_REPLACE_STRING, ArgumentsSeparator.ToString()).Replace(ARGUMENTS_IDENTIFIER_REPLACE_STRING, ArgumentsIdentifier.ToString()));
                            swt.Arguments.Add(arg);
                        }
                    }
                }
            } else {
                swt.SwitchString = str;
            }
            // Identifier placeholders are turned back into their escaped form, so UnparsedValue
            // still shows "\=".
            swt.UnparsedValue = str.Replace(ARGUMENTS_IDENTIFIER_REPLACE_STRING, "\\" + ArgumentsIdentifier);
            return swt;
        }
        /// <summary>
        /// Gets the regex to valite a switch.
        /// </summary>
        /// <returns></returns>
        protected virtual String GetSwitchRegex() {
            //Verify Arguments
            string switchShortcut = !String.IsNullOrEmpty(Shortcut) ? Shortcut.Replace("?", @"\?") : Name;
            // Stays empty when no arguments are declared, giving "^(-|/)(switch|s)$", so any
            // supplied argument text makes the string fail to match.
            string argumentsValidationStr = String.Empty;
            if (ExpectArguments) {
                StringBuilder argsValidationStrBuilder = new StringBuilder();
                bool hasRequiredArgs = (from inArg in Arguments where inArg.IsRequired select inArg).Count() > 0;
                // With a required argument the identifier is mandatory. Otherwise the identifier
                // and all argument groups are wrapped in one optional group, so a bare "/switch"
                // still matches.
                if (hasRequiredArgs) {
                    argsValidationStrBuilder.Append(ArgumentsIdentifier);
                } else {
                    argsValidationStrBuilder.AppendFormat(@"({0}", ArgumentsIdentifier);
                }
                for (int i = 0; i < Arguments.Count; i++) {
                    ArgumentInfo argInfo = Arguments[i];
                    argsValidationStrBuilder.Append(@"(");
                    // Each value is any run of escaped separator or identifier characters or
                    // characters that are neither. Every argument after the first must start with
                    // the separator. For "switch", "s", '=' and ';' with two arguments, one of
                    // them required, the result is
                    // ^(-|/)(switch|s)=(((\\;|\\=)|[^;=])*)?(;((\\;|\\=)|[^;=])*)?$.
                    argsValidationStrBuilder.AppendFormat(@"{0}((\\{1}|\\{2})|[^{1}{2}])*", 
                        i > 0 ? ArgumentsSeparator.ToString() : String.Empty, 
                        ArgumentsSeparator, 
                        ArgumentsIdentifier);
                    // Each argument group is optional, so the regex only bounds how many values
                    // there are. Empty or missing required values are reported later by
                    // ArgumentInfo.Parse, not here.
                    argsValidationStrBuilder.Append(@")?");
                }
                if (!hasRequiredArgs) {
                    argsValidationStrBuilder.Append(@")?");
                }
                argumentsValidationStr = argsValidationStrBuilder.ToString();
            }
            // The name and switch text are inserted unescaped apart from the "?" handling above.
            // Both "-" and "/" prefixes are accepted.
            return String.Format(@"^(-|/)({0}|{1}){2}$", Name, switchShortcut, argumentsValidationStr);
        }
        /// <summary>
        /// Verifies if the given string is a possible match for this switch.
        /// </summary>
        /// <param name="str">The string to validate.</param>
        /// <returns></returns>
        public Boolean IsPossibleMatch(String str) {
            // A null or empty string counts as a match unless the switch is required.
            Boolean isPossibleMatch = true;
            if (!String.IsNullOrEmpty(str)) {
                // MatchCaseSensitive left null reads as false, so matching ignores case by
                // default, as the last test shows with "/Switch".
                isPossibleMatch = Regex.IsMatch(str, GetSwitchRegex(), MatchCaseSensitive.GetValueOrDefault() ? RegexOptions.None : RegexOptions.IgnoreCase);
            } else if (IsRequired) {
                isPossibleMatch = false;
            }
            return isPossibleMatch;
        }
        /// <summary>
        /// Parses the given string.
        /// </summary>
        /// <param name="str">The string containing the switch to parse.</param>
        /// <returns></returns>
        public SwitchParseOperationResult Parse(String str) {
            SwitchParseOperationResult swtResult = new SwitchParseOperationResult();
            // Messages is set before matching so callers can always add to or read it, even when
            // Result stays null.
            swtResult.Messages = new OperationMessageCollection<ClapParseMessage>();

            if (IsPossibleMatch(str)) {
                Switch swt = CreateSwitchFromString(str);
                // Info is set before validation so the Switch points back to the definition that
                // parsed it.
                swt.Info = this;
                swtResult.Result = swt;
                ValidateSwitch(swtResult, swt);
            } else {
                // On an impossible match Result remains null and only this ImpossibleMatch message
                // is returned.
                swtResult.Messages.Add(new ClapParseMessage(string.Format(@"The string value ""{0}"" its not a possible match for the switch ""{1}""! Verify this by calling the method IsPossibleMatch.", str, Name), ClapParseErrorType.ImpossibleMatch));
            }
            return swtResult;
        }
        /// <summary>
        /// Gets the full switch string.
        /// </summary>
        /// <param name="args">The arguments to be supplied. Send one empty string for an argument skip (i.e.: /switch:arg1;;arg3)</param>
        /// <param name="useShortcut">Determines if this method should use the switch shortcut instead of the switch name.</param>
        /// <returns></returns>
        public String ToString(String[] args, Boolean useShortcut) {
            // create switch
            StringBuilder swtString = new StringBuilder();
            // add name
            swtString.AppendFormat(@"/{0}", useShortcut ? Shortcut : Name);
            // add arguments
            if (args != null) {
                //add arguments identifier
                swtString.Append(ArgumentsIdentifier);
                //add arguments to string
                for (int i = 0; i < args.Length; i++) {
                    // Values are appended as given, so callers must escape separator or identifier
                    // characters themselves, as the escaped-chars test does with "\;". Empty
                    // strings yield skipped slots such as "/switch=a;;c".
                    swtString.Append(args[i]);
                    if (i < args.Length - 1) {
                        swtString.Append(ArgumentsSeparator);
                    }
                }
            }
            return swtString.ToString();
        }

        /// <summary>
        /// Validation works by position: declared argument i parses supplied value i. Values past
        /// the declared count are reported as InvalidArgument messages on the switch result itself.
        /// </summary>
        private void ValidateSwitch(SwitchParseOperationResult swtResult, Switch swt) {
            // validate arguments
            if (ExpectArguments) {
                swtResult.InnerOperationsResults = new List<IOperationResult>();
                for (int i = 0; i < Arguments.Count; i++) {
                    ArgumentInfo argInfo = Arguments[i];
                    // Fewer supplied values than declared arguments pass null to the remaining
                    // ArgumentInfos, which is how a missing required value turns into a
                    // RequiredArgument error.
                    string value = swt.Arguments != null && i < swt.Arguments.Count ?
                        swt.Arguments[i].Value : null;
                    ArgumentParseResult result = argInfo.Parse(value);
                    // A null parse result stops the whole parse with an exception instead of
                    // producing a message.
                    if (result == null)
                    {
                        throw new InvalidOperationException(string.Format("The parse result for the value \"{0}\" with the info named \"{1}\" was null!", swt.Arguments[i].Value, argInfo.Name));
                    }
                    swtResult.InnerOperationsResults.Add(result);
                }
            }
            if (swt.Arguments != null && swt.Arguments.Count > 0) {
                // validate extra parameters
                if ((!ExpectArguments) || (swt.Arguments.Count > Arguments.Count)) {
                    // For example, two declared arguments and three supplied values flag only the
                    // third; with no declared arguments every supplied value is flagged.
                    int startIndex = !ExpectArguments ? 0 : Arguments.Count;
                    for (int i = startIndex; i < swt.Arguments.Count; i++) {
                        swtResult.Messages.Add(new ClapParseMessage(string.Format(@"Invalid argument: {0}!", swt.Arguments[i]), ClapParseErrorType.InvalidArgument));
                    }
                }
            }
        }
        #endregion

        #region Unit Test
        [TestFixture]
        public class UnitTest {
            private void AssertSwitch(SwitchInfo info) {
                AssertSwitch(info, null);
            }
            private void AssertSwitch(SwitchInfo info, String[] args) {
                AssertSwitch(info, args, null);
            }
            /// <summary>
            /// Each case is checked twice, once through the name and once through the shortcut, by
            /// building the string with ToString and parsing it back.
            /// </summary>
            private void AssertSwitch(SwitchInfo info, String[] args, ClapParseErrorType[] errors) {
                AssertSwitch(info, info.Parse(info.ToString(args, false)), args, errors);
                AssertSwitch(info, info.Parse(info.ToString(args, true)), args, errors);
            }
            private static void AssertSwitch(SwitchInfo info, SwitchParseOperationResult swtResult, String[] args, ClapParseErrorType[] errors) {
                //assert
                Assert.IsNotNull(swtResult);
                // A Result is required only when no errors are expected. HasErrors must be true
                // exactly when at least one error is expected.
                if (errors == null || errors.Length == 0) {
                    Assert.IsNotNull(swtResult.Result);
                }
                Assert.AreEqual(swtResult.HasErrors, errors != null && errors.Length > 0);
                if (swtResult.Result != null) {
                    Switch swt = swtResult.Result;
                    Assert.IsTrue(info.IsPossibleMatch(swt.UnparsedValue));
                    if (args != null) {
                        Assert.IsNotNull(swt.Arguments);
                        for (int i = 0; i < args.Length; i++) {
                            // Expected values are the inputs with escaped separators and
                            // identifiers turned back into bare characters, matching what
                            // CreateSwitchFromString produces.
                            Assert.AreEqual(swt.Arguments[i].Value, args[i].Replace("\\" + info.ArgumentsSeparator, info.ArgumentsSeparator.ToString()).Replace("\\" + info.ArgumentsIdentifier, info.ArgumentsIdentifier.ToString()));
                        }
                    }
                }
                if (errors != null) {
                    // Shared across the expected errors so that each one claims a different
                    // message; two identical expected types need two separate messages.
                    List<IOperationMessage> alreadyValidated = new List<IOperationMessage>();
                    foreach (var curError in errors) {
                        Assert.IsTrue(SwitchInfo.UnitTest.CheckErrors(swtResult, curError, alreadyValidated));
                    }
                }
            }
            /// <summary>
            /// Finds the first error message not yet claimed and asserts that its type is the
            /// expected one. The search covers this result's own messages first, then recurses
            /// depth-first into inner results. Expected errors must therefore be listed in that
            /// order.
            /// </summary>
            public static bool CheckErrors(IOperationResult result, ClapParseErrorType errorType, IList<IOperationMessage> alreadyValidated) {
                bool foundMsg = false;
                if (result.Messages != null) {
                    for (int i = 0; i < result.Messages.Count && !foundMsg; i++) {
                        var msg = result.Messages[i];
                        if (msg.MessageType == OperationMessageType.Error && !alreadyValidated.Contains(msg)) {
                            Assert.AreEqual(errorType, ((ClapParseMessage)msg).ErrorType);
                            foundMsg = true;
                            alreadyValidated.Add(msg);
                        }
                    }
                    if (result.InnerOperationsResults != null) {
                        // The for-loop iterator runs CheckErrors and stores its answer, so the
                        // loop stops at the first inner result that yields a match. Inner results
                        // are only searched when Messages is not null.
                        for (int i = 0; i < result.InnerOperationsResults.Count && !foundMsg; foundMsg = CheckErrors(result.InnerOperationsResults[i], errorType, alreadyValidated), i++) ;
                    }
                }

                return foundMsg;
            }
            private static SwitchInfo CreateSwitchTemplate() {
                return CreateSwitchTemplate("switch", "s", '=', ';');
            }
            private static SwitchInfo CreateSwitchTemplate(String name, String shortcut, Char argsIdentifier, Char argsSeparator) {
                return CreateSwitchTemplate(name, shortcut, argsIdentifier, argsSeparator, true);
            }
            private static SwitchInfo CreateSwitchTemplate(String name, String shortcut, Char argsIdentifier, Char argsSeparator, bool isRequired) {
                SwitchInfo swtInfo = new SwitchInfo(name, shortcut, isRequired, "This is a template switch", argsIdentifier, argsSeparator);
                // The templates match case-sensitively, unlike the default.
                swtInfo.MatchCaseSensitive = true;
                return swtInfo;
            }
            [Test]
            public void ExtractSwitch() {
                SwitchInfo swtInfo = CreateSwitchTemplate();
                AssertSwitch(swtInfo);
                // The template declares no arguments, so its regex forbids any identifier and any
                // argument text gives ImpossibleMatch.
                AssertSwitch(swtInfo,
                    new string[] { "asdasd", "123" },
                    new ClapParseErrorType[] { ClapParseErrorType.ImpossibleMatch });
                AssertSwitch(swtInfo,
                    new string[] { @"C:/@work/PRJ001-SITEA/TEMP/ConfigFiles/SSOWeb{0}.config" },
                    new ClapParseErrorType[] { ClapParseErrorType.ImpossibleMatch });
            }
            /// <summary>
            /// "/cruisecontrol:property:name=value"
            /// </summary>
            [Test]
            public void ExtractSwitchNantPropertyStyle() {
                // Uses ':' as identifier and '=' as separator, producing strings like
                // "/property:PropName=Value".
                SwitchInfo swtInfo = CreateSwitchTemplate("property", "D", ':', '=');
                swtInfo.Arguments.Add(new ArgumentInfo("PropertyName", true, "Defines the property name.", @"^[a-zA-Z]{1}[\w]*$"));
                swtInfo.Arguments.Add(new ArgumentInfo("PropertyValue", true, "Defines the property value."));

                AssertSwitch(swtInfo, new string[] { "PropName", "Value" });
                // "1asd" fails the name pattern because the pattern requires a leading letter, so
                // the first argument reports InvalidArgumentValue.
                AssertSwitch(swtInfo, new string[] { @"1asd", "Value" }, new ClapParseErrorType[] { ClapParseErrorType.InvalidArgumentValue });
            }
            [Test]
            public void ExtractSwitchWithArgument() {
                SwitchInfo swtInfo = CreateSwitchTemplate();
                swtInfo.Arguments.Add(new ArgumentInfo("SimpleArgument", true));
                AssertSwitch(swtInfo, new string[] { "argumentValue" });
                // With a required argument the identifier is mandatory, so "/switch" without "="
                // is not a possible match.
                AssertSwitch(swtInfo, null, new ClapParseErrorType[] { ClapParseErrorType.ImpossibleMatch });
            }
            [Test]
            public void ExtractSwitchWithEscapedChars() {
                SwitchInfo swtInfo = CreateSwitchTemplate();
                swtInfo.Arguments.Add(new ArgumentInfo("SimpleArgument1"));
                swtInfo.Arguments.Add(new ArgumentInfo("SimpleArgument2"));
                swtInfo.Arguments.Add(new ArgumentInfo("SimpleArgument3"));
                swtInfo.Arguments.Add(new ArgumentInfo("SimpleArgument4"));
                // All four values contain escaped ';' and '=', which must survive the regex check,
                // the split and the unescaping step.
                AssertSwitch(swtInfo, new string[] { @"argumentValue\;\=", @"argumentValue2\;\=", @"argumentValue3\;\=", @"argumentValue4\;\=" });
            }
            [Test]
            public void ExtractSwitchWithMultipleArguments() {
                SwitchInfo swtInfo = CreateSwitchTemplate();
                swtInfo.Arguments.Add(new ArgumentInfo("SimpleArgument1", true));
                swtInfo.Arguments.Add(new ArgumentInfo("SimpleArgument2", true, null, @"^[\d]$"));
                swtInfo.Arguments.Add(new ArgumentInfo("SimpleArgument3", true));
                swtInfo.Arguments.Add(new ArgumentInfo("SimpleArgument4", true));
                AssertSwitch(swtInfo, new string[] { "argumentValue", "1", "argumentValue2", "argumentValue3" });
                //one missing
                AssertSwitch(swtInfo, new string[] { "argumentValue", "1", "argumentValue2", String.Empty }, new ClapParseErrorType[] { ClapParseErrorType.RequiredArgument });
                // 1 out of pattern
                AssertSwitch(swtInfo, new string[] { "argumentValue", "asd", "argumentValue2" }, new ClapParseErrorType[] { ClapParseErrorType.InvalidArgumentValue, ClapParseErrorType.RequiredArgument });
            }
            [Test]
            public void IsPossibleMatch() {
                SwitchInfo swtInfo = CreateSwitchTemplate();
                Assert.IsTrue(swtInfo.IsPossibleMatch(@"/switch"));
                Assert.IsTrue(swtInfo.IsPossibleMatch(@"/s"));
                Assert.IsFalse(swtInfo.IsPossibleMatch(@"/Switch"));
                Assert.IsFalse(swtInfo.IsPossibleMatch(@"/S"));
                swtInfo.MatchCaseSensitive = false;
                Assert.IsTrue(swtInfo.IsPossibleMatch(@"/Switch"));
                Assert.IsTrue(swtInfo.IsPossibleMatch(@"/S"));
                // Empty and null inputs fail only while the switch is required.
                Assert.IsFalse(swtInfo.IsPossibleMatch(String.Empty));
                Assert.IsFalse(swtInfo.IsPossibleMatch(null));
                swtInfo.IsRequired = false;
                Assert.IsTrue(swtInfo.IsPossibleMatch(String.Empty));
                Assert.IsTrue(swtInfo.IsPossibleMatch(null));
            }
            [Test]
            public void ParseWithoutMatchCaseOrArgumentsIdentifier() {
                // With no identifier set, the whole string becomes SwitchString, and matching
                // ignores case because MatchCaseSensitive is null.
                SwitchInfo swtInfo = new SwitchInfo("switch", "s");
                Assert.IsTrue(swtInfo.IsPossibleMatch(@"/Switch"));
                SwitchParseOperationResult swtResult = swtInfo.Parse(@"/s");
                Assert.IsFalse(swtResult.HasErrors);
                Assert.AreEqual(@"/s", swtResult.Result.SwitchString);
            }
        }
        #endregion
    }
}
