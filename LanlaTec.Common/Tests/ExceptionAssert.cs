/*
 * Asserts that code throws an exception of an exact type with an exact message. Each helper builds
 * its expected exception from the same constructors or message helpers that ExceptionsHelper and
 * the exception classes use. AssertException then compares only the type and the message. The
 * AreSame and AreNotSame helpers get their expected AssertionException by making NUnit itself fail
 * the same assertion, so the wording matches NUnit's.
 */
using System;
using LanlaTec.Common.Exceptions;
using NUnit.Framework;

namespace LanlaTec.Common.Tests
{
    /// <summary>
    /// Asserts that code throws the exception, of the exact type and message, that a case expects.
    /// </summary>
    public static class ExceptionAssert
    {

        #region Methods

        /// <summary>
        /// Asserts that code throws an exception of the type and message of the expected one.
        /// </summary>
        public static void AssertException<T>(T expected, TestDelegate code) where T : Exception
        {
            // Assert.Throws<T> fails if nothing is thrown or if the thrown type is not exactly T,
            // even when it derives from T.
            var actual = Assert.Throws<T>(code);
            // Only Message is compared. ArgumentNullException's message includes the parameter
            // name, so argument names are still checked through it.
            Assert.AreEqual(expected.Message, actual.Message);
        }

        public static void AssertNullArgumentException(string argumentName, TestDelegate code)
        {
            AssertException(new ArgumentNullException(argumentName), code);
        }

        public static void AssertEmptyStringArgumentException(string argumentName, TestDelegate code)
        {
            AssertException(new EmptyStringArgumentException(argumentName), code);
        }

        public static void AssertInvalidStringArgumentException(string argumentName, string value, string regex, TestDelegate code)
        {
            AssertException(new InvalidStringArgumentException(argumentName, value, regex), code);
        }

        public static void AssertNullReferenceException(string name, TestDelegate code)
        {
            // Matches what ExceptionsHelper.GetStringException returns for a null value: a
            // NullReferenceException with the "cannot be null!" message.
            AssertException(new NullReferenceException(ExceptionsHelper.GetNullStringMessage(name)), code);
        }

        public static void AssertEmptyStringException(string name, TestDelegate code)
        {
            AssertException(new EmptyStringException(name), code);
        }

        public static void AssertInvalidStringException(string name, string value, string regex, TestDelegate code)
        {
            AssertException(new InvalidStringException(name, value, regex), code);
        }

        public static void AssertAreSameAssertionException(object expected, object actual, TestDelegate code)
        {
            // A null message matches an assert made without one, such as AreSameAssert when its
            // Message is empty.
            AssertAreSameAssertionException(expected, actual, null, code);
        }

        public static void AssertAreSameAssertionException(object expected, object actual, string message, TestDelegate code)
        {
            // The inner Assert.AreSame must fail, so expected and actual have to be different
            // instances. Otherwise this Throws fails before code is run.
            AssertException(Assert.Throws<AssertionException>(() => Assert.AreSame(expected, actual, message)), code);
        }

        public static void AssertAreNotSameAssertionException(object expected, object actual, TestDelegate code)
        {
            AssertAreNotSameAssertionException(expected, actual, null, code);
        }

        public static void AssertAreNotSameAssertionException(object expected, object actual, string message, TestDelegate code)
        {
            // The inner Assert.AreNotSame must fail, so here expected and actual have to be the
            // same instance.
            AssertException(Assert.Throws<AssertionException>(() => Assert.AreNotSame(expected, actual, message)), code);
        }

        #endregion

    }
}
