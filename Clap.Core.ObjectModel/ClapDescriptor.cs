/*
 * Describes a whole command line, meaning its positional arguments, its switches and the defaults
 * switches inherit, and turns a string array into a combined parse result or into help text. Parse
 * sorts each non-null string into switches or arguments by its leading identifier, then parses
 * switches before arguments. Every per-item result goes into InnerOperationsResults, while
 * problems found at the descriptor level go into Messages. When at least one switch string is
 * given, ParseSwitches writes the descriptor's identifier, separator and case settings into each
 * switch that left them null. The first read of Switches creates the collection with a help switch
 * already in it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using NUnit.Framework;

namespace Clap.Core.ObjectModel
{
    public class ClapDescriptor
    {
        #region Public Properties

        /// <summary>
        /// Created on first read under a lock with a second null check, so concurrent first reads
        /// share one collection and the getter never returns null.
        /// </summary>
        ArgumentInfoCollection _arguments;
        public ArgumentInfoCollection Arguments
        {
            get
            {
                if (_arguments == null)
                {
                    lock (this)
                    {
                        if (_arguments == null)
                        {
                            _arguments = new ArgumentInfoCollection();
                        }
                    }
                }

                return _arguments;
            }
        }

        public string Description { get; set; }

        /// <summary>
        /// Arguments never yields null, so this only asks whether any argument is defined. Reading
        /// it also creates the collection.
        /// </summary>
        public bool ExpectArguments
        {
            get
            {
                return Arguments != null && Arguments.Count > 0;
            }
        }

        /// <summary>
        /// Reading Switches adds the help switch, so this is true unless that switch is taken out
        /// of the collection again.
        /// </summary>
        public bool ExpectSwitches
        {
            get
            {
                return Switches != null && Switches.Count > 0;
            }
        }

        /// <summary>
        /// Replaced by the Switches getter when it first builds the collection, so a value set
        /// before that first read is overwritten.
        /// </summary>
        public SwitchInfo HelpSwitch { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Default copied into each switch whose own ArgumentsIdentifier is null during
        /// ParseSwitches. Being a char, it is the null character until set.
        /// </summary>
        public char SwitchArgumentsIdentifier { get; set; }

        /// <summary>
        /// Default copied into each switch whose own ArgumentsSeparator is null during
        /// ParseSwitches, in the same way as the identifier.
        /// </summary>
        public char SwitchArgumentsSeparator { get; set; }

        SwitchInfoCollection _switches;
        public SwitchInfoCollection Switches
        {
            get
            {
                if (_switches == null)
                {
                    lock (this)
                    {
                        if (_switches == null)
                        {
                            _switches = new SwitchInfoCollection();

                            // Builds the help switch from "help" and "?" and gives it one optional
                            // argument that names the switch or argument to describe.
                            HelpSwitch = new SwitchInfo(
                                "help",
                                "?",
                                false,
                                "Show this message.");

                            HelpSwitch.Arguments.Add(new ArgumentInfo(
                                "SwitchOrArgumentName",
                                false,
                                "The name or shortcut of the switch or the name of the argument that wants to retrieve the description."));

                            // Goes through the getter again, which now finds _switches set and
                            // returns it at once, so no second collection or help switch is made.
                            Switches.Add(HelpSwitch);
                        }
                    }
                }

                return _switches;
            }
        }

        /// <summary>
        /// Prefixes that mark a string as a switch. Parse reads this list directly, so entries
        /// added or removed through SwitchIdentifiers change how input is sorted.
        /// </summary>
        readonly List<string> _switchIdentifiers = new List<string>(new string[] 
        {
            "-",
            "/"
        });

        public List<string> SwitchIdentifiers
        {
            get
            {
                return _switchIdentifiers;
            }
        }

        /// <summary>
        /// Default copied into each switch whose MatchCaseSensitive is null. It is false unless
        /// set.
        /// </summary>
        public bool SwitchMatchCaseSensitive { get; set; }

        #endregion

        #region Private and Protected Methods

        /// <summary>
        /// Writes one line per argument: the prefix, then the name in brackets when optional, then
        /// the description, the list separator and the regex when they apply. An optional "Mode"
        /// described as "x" with a tab prefix gives "\t[Mode] =&gt; x".
        /// </summary>
        private void AppendArgumentInfoToHelpText(StringBuilder sb, ArgumentInfo argInfo, string prefix)
        {
            sb.Append(
                prefix);

            if (!argInfo.IsRequired)
            {
                sb.Append("[");
            }

            sb.Append(
                argInfo.Name);

            if (!argInfo.IsRequired)
            {
                sb.Append("]");
            }

            if (!string.IsNullOrEmpty(argInfo.Description))
            {
                sb.AppendFormat(
                    " => {0}",
                    argInfo.Description);
            }

            if (argInfo.SupportsListOfValues)
            {
                sb.AppendFormat(
                    " Can be specified with a list of values separated by '{0}'.",
                    argInfo.ListOfValuesSeparator);
            }

            if (!string.IsNullOrEmpty(argInfo.Regex))
            {
                sb.AppendFormat(
                    " Must match the regex {0}",
                    argInfo.Regex);
            }

            sb.AppendLine();
        }

        /// <summary>
        /// Builds plain help text: a title line from Name and then the description. An Arguments
        /// section follows in declaration order and a Switches section sorted by name, each one
        /// only when something is defined.
        /// </summary>
        public string GetHelpText()
        {
            var sb = new StringBuilder();

            sb.AppendLine(
                string.Format(
                    "# {0} #",
                    Name));

            sb.AppendLine(
                Description);

            sb.AppendLine();

            if (ExpectArguments)
            {
                sb.AppendLine(
                    "* Arguments: ");

                sb.AppendLine(
                    "Have to be typed in this specific order, and for null values use \"\".");

                sb.AppendLine(
                    "Optional arguments are surrounded with '[]'.");

                sb.AppendLine();

                foreach (var arg in Arguments)
                {
                    AppendArgumentInfoToHelpText(sb, arg, "\t");
                }
            }

            // Because the first Switches read adds the help switch, this section normally appears.
            if (ExpectSwitches)
            {
                // Adds the blank separating line only when an Arguments section came before.
                if (ExpectArguments)
                {
                    sb.AppendLine();
                }
                sb.AppendLine("* Switches:");

                sb.AppendLine(
                    string.Format(
                        "Default switch match is case-{0}",
                        GetMatchStringValue(SwitchMatchCaseSensitive)));

                sb.AppendLine(
                    string.Format(
                        "Default switch arguments identifier char(required when suppling arguments to a switch): '{0}'",
                        SwitchArgumentsIdentifier));

                sb.AppendLine(
                    string.Format(
                        "Default switch arguments separator char(required when suppling more than one argument to a switch): '{0}'",
                        SwitchArgumentsSeparator));

                sb.AppendLine(
                    "Their name or shortcut can be prefixed with a '/' or '-'. For visibility purposes the help message shows them prefixed with '/'.");

                sb.AppendLine("Optional switches and optional switch arguments are surrounded with '[]'.");

                sb.AppendLine();

                // Sorting by Name means the output does not follow the order in which the switches
                // were added.
                foreach (var switchInfo in this.Switches.OrderBy(info => info.Name))
                {
                    sb.Append(
                        "\t");

                    if (!switchInfo.IsRequired)
                    {
                        sb.Append(
                            "[");
                    }

                    // Shows name and shortcut with '/', such as "/help or /?", even though any
                    // entry in SwitchIdentifiers is accepted when parsing.
                    sb.Append(
                        string.Format(
                            "/{0} or /{1}",
                            switchInfo.Name,
                            switchInfo.Shortcut));

                    if (!switchInfo.IsRequired)
                    {
                        sb.Append(
                            "]");
                    }


                    if (!string.IsNullOrEmpty(switchInfo.Description))
                    {
                        sb.AppendFormat(
                            " => {0}",
                            switchInfo.Description);
                    }

                    if (switchInfo.CanBeSuppliedMoreThanOnce)
                    {
                        sb.Append(
                            " Can be supplied more than once.");
                    }
                    else
                    {
                        sb.Append(
                            " Can only be supplied once!");
                    }

                    // The switch's first line ends either after its argument list, with each
                    // argument on its own line, or at the else branch, so what follows always
                    // starts on a new line.
                    if (switchInfo.ExpectArguments)
                    {
                        sb.Append(
                            " Its arguments are:");

                        sb.AppendLine();

                        foreach (var arg in switchInfo.Arguments)
                        {
                            AppendArgumentInfoToHelpText(sb, arg, "\t\t");
                        }
                    }
                    else
                    {
                        sb.AppendLine();
                    }

                    // A per-switch setting is listed only when it is set and differs from the
                    // descriptor default. ParseSwitches fills nulls with those defaults, so after
                    // a parse only real overrides show up.
                    if (switchInfo.ArgumentsIdentifier != null)
                    {
                        if (!switchInfo.ArgumentsIdentifier.Value.Equals(this.SwitchArgumentsIdentifier))
                        {
                            sb.AppendLine(
                                string.Format(
                                    "\t\t* Arguments identifier char: '{0}'",
                                    switchInfo.ArgumentsIdentifier));
                        }
                    }

                    if (switchInfo.ArgumentsSeparator != null)
                    {
                        if (!switchInfo.ArgumentsSeparator.Value.Equals(this.SwitchArgumentsSeparator))
                        {
                            sb.AppendLine(
                                string.Format(
                                    "\t\t* Arguments separator char: '{0}'",
                                    switchInfo.ArgumentsSeparator));
                        }
                    }

                    if (switchInfo.MatchCaseSensitive != null)
                    {
                        if (!switchInfo.MatchCaseSensitive.Value.Equals(this.SwitchMatchCaseSensitive))
                        {
                            sb.AppendLine(
                                string.Format(
                                    "\t\t* Match is case-{0}.",
                                    GetMatchStringValue(switchInfo.MatchCaseSensitive.Value)));
                        }
                    }

                    sb.AppendLine();
                }

            }

            return sb.ToString();
        }

        private string GetMatchStringValue(bool value)
        {
            return value ? "sensitive" : "insensitive";
        }

        /// <summary>
        /// Null args gives a parse with no strings, and null entries are dropped before sorting. A
        /// string counts as a switch when it starts with any identifier, so with the default list
        /// "-5" goes to switches, not arguments.
        /// </summary>
        public ClapDescriptorParseOperationResult Parse(string[] args)
        {
            var parseResult = new ClapDescriptorParseOperationResult();

            parseResult.Messages =
                new Patterns.Core.Operations.OperationMessageCollection<
                    ClapParseMessage>();

            parseResult.Result =
                new ClapDescriptorParseResult();

            var arguments = 
                new List<string>();

            var switches = 
                new List<string>();

            if (args != null)
            {
                foreach (var argument in args)
                {
                    if (argument != null)
                    {
                        var isSwitch = false;

                        for (int i = 0; i < _switchIdentifiers.Count && !isSwitch; i++)
                        {
                            if (argument.StartsWith(_switchIdentifiers[i]))
                            {
                                isSwitch = true;
                            }
                        }

                        if (isSwitch)
                        {
                            switches.Add(argument);
                        }
                        else
                        {
                            arguments.Add(argument);
                        }
                    }
                }
            }

            // Must exist before the two helpers run, since both add their sub-results to it.
            parseResult.InnerOperationsResults = 
                new List<Patterns.Core.Operations.IOperationResult>();

            // Switches are parsed first, so their sub-results come before the argument results in
            // InnerOperationsResults.
            ParseSwitches(parseResult, switches);
            ParseArguments(parseResult, arguments);               

            return parseResult;
        }

        /// <summary>
        /// Matches strings to argument infos by position. The i-th info parses the i-th non-switch
        /// string, or null when there are fewer strings, so its required check can still fire. An
        /// empty string still takes its slot, which EmptyArgumentKeepsItsPosition relies on.
        /// </summary>
        private void ParseArguments(
            ClapDescriptorParseOperationResult parseResult, 
            List<string> strArgs)
        {
            if (ExpectArguments)
            {
                for (int i = 0; i < Arguments.Count; i++)
                {
                    var argInfo = Arguments[i];

                    var strArg = strArgs != null && i < strArgs.Count ? strArgs[i] : null;
                    var argParseResult = argInfo.Parse(
                        strArg);

                    // The descriptor cannot combine a missing result, so a null sub-result stops
                    // the whole parse with an exception instead of being skipped.
                    if (argParseResult == null)
                    {
                        throw new InvalidOperationException(
                            string.Format(
                                "The parse result for the value \"{0}\" with the info named \"{1}\" was null!",
                                strArg,
                                argInfo.Name));
                    }

                    parseResult.InnerOperationsResults.Add(
                        argParseResult);

                    // All Arguments from the sub-result are added, valid or not. Their errors stay
                    // in the sub-result's own messages, reachable through InnerOperationsResults.
                    if (argParseResult.Result != null)
                    {
                        parseResult.Result.Arguments.AddRange(
                            argParseResult.Result);
                    }
                }
            }

            // Each string beyond the defined arguments gets an InvalidArgument message, and with
            // no arguments defined every string counts as extra. With two infos and three strings,
            // only the third is reported.
            if (strArgs != null && strArgs.Count > 0)
            {
                if (!ExpectArguments || strArgs.Count > Arguments.Count)
                {
                    int startIndex = !ExpectArguments ? 0 : Arguments.Count;

                    for (int i = startIndex; i < strArgs.Count; i++)
                    {
                        parseResult.Messages.Add(
                            new ClapParseMessage(
                                string.Format(
                                    "Invalid argument: {0}!",
                                    strArgs[i]),
                                ClapParseErrorType.InvalidArgument));
                    }
                }
            }
        }

        /// <summary>
        /// Pairs every switch info with every switch string. It reports a string matched by two
        /// different infos as a conflict, and a single-use info matched twice as supplied more than
        /// once. It also reports a required info that matched nothing and a string that no info
        /// matched.
        /// </summary>
        private void ParseSwitches(
            ClapDescriptorParseOperationResult parseResult, 
            List<string> strSwitches)
        {
            // Maps each matched string to the info that first claimed it. Both the conflict check
            // and the final pass over unmatched strings use it.
            var matchedSwitches = 
                new Dictionary<string, SwitchInfo>();

            // Can hold the same info more than once; only whether it contains an info is ever
            // tested.
            var alreadyMatchedSwitchInfos =
                new List<SwitchInfo>();

            string matchedSwitch;

            foreach (var switchInfo in Switches)
            {
                matchedSwitch = null;

                foreach (var strSwitch in strSwitches)
                {
                    // These defaults are written into the SwitchInfo itself and stay there for
                    // later parses and for help text. Because this sits inside the inner loop, it
                    // only happens when at least one switch string was supplied.
                    if (switchInfo.ArgumentsIdentifier == null)
                    {
                        switchInfo.ArgumentsIdentifier = SwitchArgumentsIdentifier;
                    }

                    if (switchInfo.ArgumentsSeparator == null)
                    {
                        switchInfo.ArgumentsSeparator = SwitchArgumentsSeparator;
                    }

                    if (switchInfo.MatchCaseSensitive == null)
                    {
                        switchInfo.MatchCaseSensitive = SwitchMatchCaseSensitive;
                    }

                    if (switchInfo.IsPossibleMatch(strSwitch))
                    {
                        // A string already claimed by a different info is a conflict and is not
                        // parsed again. Since it stays in matchedSwitches, it is not also reported
                        // as invalid. ConflictingSwitchesAreReported expects this for "/a" with
                        // two switches that share the shortcut "a".
                        if (matchedSwitches.ContainsKey(strSwitch) && 
                            switchInfo != matchedSwitches[strSwitch])
                        {
                            parseResult.Messages.Add(
                                new ClapParseMessage(
                                    string.Format(
                                        "There are conflicting switches! The switch \"{0}\" and the switch \"{1}\" can parse the value: {2}",
                                        matchedSwitches[strSwitch].Name,
                                        switchInfo.Name,
                                        strSwitch),
                                    ClapParseErrorType.InvalidSwitch));
                        }
                        else
                        {
                            // Passes on the first match for this info, or on every match when the
                            // info can repeat. Given "/x" twice for a single-use switch, the
                            // second string maps to the same info, so it is not a conflict and
                            // falls to the else branch below.
                            if (!alreadyMatchedSwitchInfos.Contains(switchInfo) || switchInfo.CanBeSuppliedMoreThanOnce)
                            {

                                // Recording the matched string tells the required check after the
                                // inner loop that this info was found.
                                matchedSwitch = strSwitch;
                                alreadyMatchedSwitchInfos.Add(switchInfo);

                                matchedSwitches[strSwitch] = switchInfo;

                                var switchParseResult = switchInfo.Parse(strSwitch);

                                if (switchParseResult == null)
                                {
                                    throw new InvalidOperationException(
                                        string.Format(
                                            "Switch named \"{0}\" parse returned a null result! String value: {1}",
                                            switchInfo.Name,
                                            strSwitch));
                                }

                                //Adding the result to the parse result.
                                parseResult.InnerOperationsResults.Add(
                                    switchParseResult);

                                //Check if the result is valid to award a ParsedSwitchInfo.
                                if (switchParseResult.Result != null)
                                {
                                    parseResult.Result.Switches.Add(
                                        switchParseResult.Result);
                                }
                            }
                            else
                            {
                                parseResult.Messages.Add(
                                    new ClapParseMessage(
                                        string.Format(
                                            "Switch named \"{0}\" was supplied more than once!",
                                            switchInfo.Name),
                                        ClapParseErrorType.InvalidSwitch));
                            }
                        }
                    }
                }

                // Only a parsed match sets matchedSwitch, so a required switch whose only matching
                // strings conflicted with another switch also gets RequiredSwitch.
                if (matchedSwitch == null && switchInfo.IsRequired)
                {
                    parseResult.Messages.Add(
                        new ClapParseMessage(
                            string.Format(
                                "The switch named \"{0}\" its required!",
                                switchInfo.Name),
                            ClapParseErrorType.RequiredSwitch));
                }
            }

            // Runs after every info has been tried, so a string is reported invalid only when no
            // info matched it.
            foreach (var strSwitch in strSwitches)
            {
                if (!matchedSwitches.ContainsKey(strSwitch))
                {
                    parseResult.Messages.Add(
                        new ClapParseMessage(
                            string.Format(
                                "Invalid switch: {0}",
                                strSwitch),
                            ClapParseErrorType.InvalidSwitch));
                }
            }
        }

        #endregion

        #region Unit Test

        [TestFixture]
        public class UnitTest
        {
            [Test]
            public void ConflictingSwitchesAreReported()
            {
                var desc = new ClapDescriptor();
                // Both switches share the shortcut "a", so "/a" can be claimed by either one.
                desc.Switches.Add(new SwitchInfo("all", "a"));
                desc.Switches.Add(new SwitchInfo("append", "a"));

                var parseResult = desc.Parse(new[] { "/a" });

                Assert.IsTrue(parseResult.HasErrors);
                StringAssert.StartsWith("There are conflicting switches!", parseResult.Messages[0].Text);
            }

            [Test]
            public void EmptyArgumentKeepsItsPosition()
            {
                var desc = new ClapDescriptor();
                var firstArg = new ArgumentInfo("First");
                var secondArg = new ArgumentInfo("Second", true);
                desc.Arguments.Add(firstArg);
                desc.Arguments.Add(secondArg);

                // The empty string takes the first slot, so "value" reaches the required second
                // argument and no error is raised.
                var parseResult = desc.Parse(new[] { string.Empty, "value" });

                Assert.IsFalse(parseResult.HasErrors);
                Assert.AreEqual("value", parseResult.Result.Arguments.GetSuppliedArguments(secondArg)[0].Value);
            }
        }

        #endregion
    }

    public enum ClapDescriptorOrder
    {
        SwitchesThenArguments,
        ArgumentsThenSwitches,
        Unespecified
    }
}
