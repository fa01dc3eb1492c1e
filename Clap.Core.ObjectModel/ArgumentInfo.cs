/*
 * Describes one positional command-line argument and checks the raw string given for it. Parse
 * splits the string into values when list support is on and the separator occurs in it. It wraps
 * each value as an Argument and checks each non-empty value against the optional regex. OnParse
 * subscribers can then add their own messages, as long as no error has been recorded yet. A
 * required argument with no non-empty value gets a RequiredArgument message. Regex, list support
 * and separator come from the fullest constructor or from the properties, and Parse reads them
 * each time it runs.
 */
using System;
using System.Text.RegularExpressions;
using NUnit.Framework;

namespace Clap.Core.ObjectModel
{
    public class ArgumentInfo : Info
    {
        #region Constants

        public const char LIST_OF_VALUES_SEPARATOR_DEFAULT_VALUE = ',';

        #endregion

        #region Fields

        /// <summary>
        /// Holds the separator Parse splits on. It starts at the comma default, so the constructors
        /// that chain straight to the base and never set it still split lists on ','.
        /// </summary>
        char _listOfValuesSeparator = LIST_OF_VALUES_SEPARATOR_DEFAULT_VALUE;

        #endregion

        #region Constructors

        public ArgumentInfo()
            : base()
        {
        }

        public ArgumentInfo(string name)
            : base(
                name)
        {
        }

        public ArgumentInfo(
            string name,
            bool isRequired)
            : base(
                name,
                isRequired)
        {
        }

        public ArgumentInfo(
            string name,
            bool isRequired,
            string description)
            : base(
                name,
                isRequired,
                description)
        {
        }

        /// <summary>
        /// Chains with a null regex, so values are checked only by OnParse subscribers and by the
        /// required rule.
        /// </summary>
        public ArgumentInfo(
            string name,
            bool isRequired,
            string description,
            bool supportsListOfValues)
            : this(
                name,
                isRequired,
                description,
                null,
                supportsListOfValues)
        {
        }

        /// <summary>
        /// Chains with list support off, so a value that contains the separator is matched against
        /// the regex as one string.
        /// </summary>
        public ArgumentInfo(
            string name,
            bool isRequired,
            string description,
            string regex)
            : this(
                name,
                isRequired,
                description,
                regex,
                false)
        {
        }

        public ArgumentInfo(
            string name,
            bool isRequired,
            string description,
            string regex,
            bool supportsListOfValues)
            : this(
                name,
                isRequired,
                description,
                regex,
                supportsListOfValues,
                LIST_OF_VALUES_SEPARATOR_DEFAULT_VALUE)
        {
        }

        /// <summary>
        /// Every constructor that takes a regex or a list flag ends here. The shorter ones chain
        /// only to the base, which leaves Regex null, list support off and the separator at ','.
        /// </summary>
        public ArgumentInfo(
            string name,
            bool isRequired,
            string description,
            string regex,
            bool supportsListOfValues,
            char listOfValuesSeparator)
            : base(
                name,
                isRequired,
                description)
        {
            this.Regex = regex;
            this.SupportsListOfValues = supportsListOfValues;
            this.ListOfValuesSeparator = listOfValuesSeparator;
        }

        #endregion

        #region Events

        /// <summary>
        /// Multicast delegate behind OnParse. Parse checks it for null before raising it, so with
        /// no subscriber nothing is called.
        /// </summary>
        ArgumentParser _customArgumentParser;
        public event ArgumentParser OnParse
        {
            // Synchronized makes add and remove lock on this instance, so two concurrent
            // subscriptions cannot lose a handler in the read-combine-write that += and -=
            // perform.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                _customArgumentParser += value;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                _customArgumentParser -= value;
            }
        }

        #endregion

        #region Public Properties

        public char ListOfValuesSeparator
        {
            get
            {
                return _listOfValuesSeparator;
            }

            set
            {
                _listOfValuesSeparator = value;
            }
        }

        /// <summary>
        /// Pattern that System.Text.RegularExpressions.Regex.IsMatch applies to each non-empty
        /// value. Null or empty turns the check off. The test template uses ^\d$, so "1" passes and
        /// "a" or "12" fail.
        /// </summary>
        public string Regex { get; set; }

        /// <summary>
        /// When false, Parse never splits, so "1,2" stays one value.
        /// </summary>
        public bool SupportsListOfValues { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Builds a fresh result on every call. It adds one Argument per value even when that value
        /// is null, empty or fails the regex, so the returned collection always holds every value.
        /// Whether the values are valid shows only in Messages.
        /// </summary>
        public ArgumentParseResult Parse(string value)
        {
            var result = 
                new ArgumentParseResult();

            result.Result = 
                new ArgumentCollection();

            result.Messages = 
                new Patterns.Core.Operations.OperationMessageCollection<ClapParseMessage>();

            // Splits only when all three conditions hold; otherwise the whole input, null
            // included, becomes one value. With list support on, "1,2,3,4" gives four values,
            // while "1" or null gives one.
            var values = value != null && this.SupportsListOfValues && value.IndexOf(this.ListOfValuesSeparator) > -1
                             ? value.Split(this.ListOfValuesSeparator)
                             : new string[]
                                   {
                                       value
                                   };

            // Needed by the required check after the loop, because an Argument is added even for
            // an empty value.
            var valueWasSupplied = false;

            foreach (var val in values)
            {
                result.Result.Add(
                    new Argument(
                        this,
                        val));

                // Null and empty values skip the regex and don't count as supplied, so "" for a
                // required argument yields RequiredArgument rather than InvalidArgumentValue. The
                // empty middle item of "1,,2" is kept as an Argument but not checked.
                if (!string.IsNullOrEmpty(val))
                {
                    valueWasSupplied = true;

                    if (!string.IsNullOrEmpty(Regex))
                    {
                        // Fully qualified because inside this class the name Regex refers to the
                        // string property, not to the regular expression type.
                        if (!System.Text.RegularExpressions.Regex.IsMatch(val, Regex))
                        {
                            result.Messages.Add(
                                new ClapParseMessage(
                                    string.Format(
                                        "Value \"{0}\" for argument \"{1}\" does not match the regex \"{2}\"!",
                                        val,
                                        Name,
                                        Regex),
                                    ClapParseErrorType.InvalidArgumentValue));
                        }
                    }
                }

                // Runs once per value, inside the loop, so subscribers are called again for each
                // list item. They stop being called once the result reports errors, whether those
                // errors came from the regex or from an earlier subscriber call.
                if (!result.HasErrors)
                {
                    if (_customArgumentParser != null)
                    {
                        Parse(
                            new ArgumentParserEventArgs(
                                this, 
                                result));
                    }
                }
            }

            // Checked once after all values, so a required list argument passes as long as at
            // least one item is non-empty.
            if (!valueWasSupplied && IsRequired)
            {
                result.Messages.Add(
                    new ClapParseMessage(
                        string.Format(
                            "Argument \"{0}\" its required!",
                            Name),
                        ClapParseErrorType.RequiredArgument));
            }

            return result;
        }

        /// <summary>
        /// Raises OnParse with the shared result inside the event args. Subscribers report failures
        /// by adding messages to args.Result.Messages, as SetAsInvalid in the tests does. Being
        /// virtual, a subclass can replace how the event is raised.
        /// </summary>
        protected virtual void Parse(ArgumentParserEventArgs args)
        {
            if (args == null)
            {
                throw new ArgumentNullException(
                    "args");
            }

            // A multicast invoke calls the subscribers in the order they were added.
            if (_customArgumentParser != null)
            {
                _customArgumentParser(
                    args);
            }
        }

        #endregion

        #region Nested type: UnitTests

        [TestFixture]
        public class UnitTests
        {
            #region Private Methods

            /// <summary>
            /// Required, single-digit template for the tests. Each test gets its own copy, so
            /// changes such as turning on SupportsListOfValues stay within one test.
            /// </summary>
            private static ArgumentInfo CreateTemplateArgumentInfo()
            {
                return
                    new ArgumentInfo
                        {
                            Name = "Template Argument",
                            Description =
                                "This is an argument that is required and only accept numbers as values!",
                            IsRequired = true,
                            Regex = @"^\d$"
                        };
            }

            private void SetAsValid(ArgumentParserEventArgs args)
            {
            }

            private void SetAsInvalid(ArgumentParserEventArgs args)
            {
                args.Result.Messages.Add(
                    new ClapParseMessage(
                        "Custom Validator Error Message",
                        ClapParseErrorType.CustomValidationError));
            }

            /// <summary>
            /// Checks that HasErrors agrees with whether any error types were expected. It then
            /// compares the expected types by position against Messages, so the order in which
            /// Parse adds messages matters.
            /// </summary>
            private void AssertArgumentParseResult(ArgumentParseResult argParseResult, ClapParseErrorType[] errorTypes)
            {
                Assert.IsNotNull(
                    argParseResult);

                Assert.IsNotNull(
                    argParseResult.Result);

                var expectError = 
                    errorTypes != null && errorTypes.Length > 0;

                Assert.AreEqual(expectError, argParseResult.HasErrors);

                if (expectError)
                {
                    for (int i = 0; i < errorTypes.Length; i++)
                    {
                        Assert.AreEqual(
                            errorTypes[i],
                            argParseResult.Messages[i].ErrorType);
                    }
                }
            }

            #endregion

            #region Tests

            [Test]
            public void TestCustomValidator()
            {
                var argInfo = CreateTemplateArgumentInfo();

                argInfo.OnParse += new ArgumentParser(
                                       SetAsInvalid);

                // Passes the regex, so the only message can come from the subscriber.
                var argParseResult = 
                    argInfo.Parse(
                        @"1");//This is valid by the regex.

                var errorTypes = new[] 
                                      {
                                          ClapParseErrorType.CustomValidationError
                                      };

                AssertArgumentParseResult(argParseResult, errorTypes);
            }

            [Test]
            public void TestInvalidRegexArgument()
            {
                var argInfo = CreateTemplateArgumentInfo();

                var argParseResult = argInfo.Parse(
                    @"a"); //this is invalid.

                AssertArgumentParseResult(
                    argParseResult, 
                    new[] 
                    {
                        ClapParseErrorType.InvalidArgumentValue
                    });
            }

            [Test]
            public void TestMandatoryArgument()
            {
                var argInfo = CreateTemplateArgumentInfo();

                // An empty string skips the regex, so the only failure left is the required check.
                var argParseResult = argInfo.Parse(
                    string.Empty);

                AssertArgumentParseResult(
                    argParseResult,
                    new ClapParseErrorType[]
                        {
                            ClapParseErrorType.RequiredArgument    
                        });
            }

            [Test]
            public void TestListOfValuesArguments()
            {
                var argInfo = CreateTemplateArgumentInfo();

                argInfo.SupportsListOfValues = true;

                var argParseResult = argInfo.Parse(
                    @"1,2,3,4");

                AssertArgumentParseResult(
                    argParseResult,
                    new ClapParseErrorType[] 
                    {
                    });

                // With splitting off, "1,2" is one value that fails ^\d$, which gives one Argument
                // and one InvalidArgumentValue.
                argInfo.SupportsListOfValues = false;

                argParseResult = argInfo.Parse(
                    @"1,2");

                AssertArgumentParseResult(
                    argParseResult,
                    new[] 
                    {
                        ClapParseErrorType.InvalidArgumentValue
                    });

                Assert.AreEqual(1, argParseResult.Result.Count);
            }

            [Test]
            public void TestMoreThanOneCustomValidator()
            {
                var argInfo = CreateTemplateArgumentInfo();

                // SetAsValid adds nothing and SetAsInvalid adds one message. Exactly one
                // CustomValidationError shows that both subscribers ran and that the first did not
                // stop the second.
                argInfo.OnParse += new ArgumentParser(
                    SetAsValid);

                argInfo.OnParse += new ArgumentParser(
                                       SetAsInvalid);

                var argParseResult = argInfo.Parse(
                    @"1");

                AssertArgumentParseResult(
                    argParseResult,
                    new ClapParseErrorType[]
                        {
                            ClapParseErrorType.CustomValidationError
                        });
            }

            [Test]
            public void TestValidArgument()
            {
                var argInfo = CreateTemplateArgumentInfo();

                var argParseResult = argInfo.Parse(@"1");

                AssertArgumentParseResult(
                    argParseResult, 
                    new ClapParseErrorType[] 
                    {
                    });
            }
            #endregion
        }
        #endregion
    }
}
