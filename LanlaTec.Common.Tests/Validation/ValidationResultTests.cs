/*
 * Exercises ValidationResult's two constructors, its owner-id lookup and its ordered storage of
 * messages and child results, then supplies public static assertion helpers for reuse by other
 * validation tests. The helpers treat an empty result as one whose HasMessages and HasChildResults
 * are false and whose GetMessages and GetChildResults return null rather than an empty array.
 * Identity checks use Assert.AreSame, while value checks compare message text and type index by
 * index. The result-to-result comparison recurses through child results, so a whole tree is
 * checked depth-first.
 */
namespace LanlaTec.Common.Tests.Validation
{
    using Common.Validation;

    using NUnit.Framework;

    [TestFixture]
    public class ValidationResultTests
    {
        [Test]
        public void Constructors()
        {
            // Test with IValidatable constructor
            var owner = TestsHelper.CreateValidatableMock("ValidationId1");
            // A result built from an IValidatable keeps that exact instance as Owner, and the
            // second owner below confirms that each construction takes its own argument.
            var result = new ValidationResult(owner);

            Assert.AreSame(owner, result.Owner);

            // Testing a different validatable instance
            var owner2 = TestsHelper.CreateValidatableMock("ValidationId2");
            result = new ValidationResult(owner2);

            Assert.AreSame(owner2, result.Owner);

            // Test with String as owner Id ctor argument
            string ownerId = "Id1";
            // The string overload stores the id as OwnerId, which is compared by value rather than
            // by reference.
            result = new ValidationResult(ownerId);

            Assert.AreEqual(ownerId, result.OwnerId);

            // Testing with a different owner Id value
            string ownerId2 = "Id2";
            result = new ValidationResult(ownerId2);

            Assert.AreEqual(ownerId2, result.OwnerId);
        }

        [Test]
        public void GetValidationOwnerId()
        {
            var owner = TestsHelper.CreateValidatableMock("ValidationId1");
            var result = new ValidationResult(owner);

            // Verifying validation id resides on the Owner validatable instance
            Assert.AreEqual(owner.GetValidationId(), result.GetOwnerValidationId());

            // Built from a plain string, the owner validation id comes straight from that string,
            // so the two constructors feed GetOwnerValidationId from different sources.
            result = new ValidationResult("CustomId");
            Assert.AreEqual("CustomId", result.GetOwnerValidationId());
        }

        [Test]
        public void AddChildResult()
        {
            // One mock owner is shared by the parent and both children, so containment is checked
            // by result instance and not by owner.
            var owner = TestsHelper.CreateValidatableMock("DummyValidation");
            // Validation Result owner
            ValidationResult result = new ValidationResult(owner);

            // Is empty of messages and childresults by default
            AssertDoesNotContainsChildResults(result);

            // Validation arguments
            ExceptionAssert.AssertNullArgumentException("childResult", () => result.AddChildResult(null));

            // Adding first child result
            ValidationResult childResult1 = new ValidationResult(owner);
            result.AddChildResult(childResult1);

            AssertContainChildResults(result, new ValidationResult[] { childResult1 });

            // Adding second child result
            ValidationResult childResult2 = new ValidationResult(owner);
            // Children are appended, so the second addition extends the list rather than replacing
            // the first.
            result.AddChildResult(childResult2);

            // Should contain in the same order it was added
            AssertContainChildResults(result, new ValidationResult[] { childResult1, childResult2 });
        }

        [Test]
        public void AddMessage()
        {
            var owner = TestsHelper.CreateValidatableMock("DummyValidation");
            // Validation Result
            ValidationResult result = new ValidationResult(owner);

            // Is empty of messages and childresults by default
            AssertDoesNotContainMessages(result);

            // Argument validation
            ExceptionAssert.AssertNullArgumentException("msg", () => result.AddMessage(null));

            // Adding first valid message
            var msg1 = new ValidationMessage("Text", ValidationMessageType.Error);
            result.AddMessage(msg1);

            AssertContainSameMessages(result, new IValidationMessage[] { msg1 });

            // Adding second valid message
            var msg2 = new ValidationMessage("Text", ValidationMessageType.Error);
            // msg2 has the same text and type as msg1, so expecting two stored messages shows that
            // equal messages are both kept, and AreSame tells them apart by position.
            result.AddMessage(msg2);

            // Should contain in the same order it was added
            AssertContainSameMessages(result, new IValidationMessage[] { msg1, msg2 });
        }

        [Test]
        public void HasMessagesFromType()
        {
            var owner = TestsHelper.CreateValidatableMock("DummyValidation");
            ValidationResult result = new ValidationResult(owner);
            AssertDoesNotContainMessages(result);
        }

        #region Test Helpers

        /// <summary>
        /// Needs HasChildResults to be true and a non-null array of exactly count items, so it
        /// suits non-empty results; the count-based AssertValidationResult sends zero to
        /// AssertDoesNotContainsChildResults instead.
        /// </summary>
        public static void AssertContainChildResults(ValidationResult result, int count)
        {
            Assert.IsTrue(result.HasChildResults(), "Should contain child results.");
            Assert.IsNotNull(result.GetChildResults(), "Should contain child results.");
            Assert.AreEqual(count, result.GetChildResults().Length, "Should contain the supplied number of child results.");
        }

        public static void AssertContainChildResults(ValidationResult result, ValidationResult[] childResults)
        {
            // The count is checked first so that childs[i] stays in bounds for every index of the
            // expected array.
            AssertContainChildResults(result, childResults.Length);
            ValidationResult[] childs = result.GetChildResults();
            for (int i = 0; i < childResults.Length; i++)
            {
                // Only asserting if we have same instances
                Assert.AreSame(childResults[i], childs[i], "Asserting child results positioning");
            }
        }

        /// <summary>
        /// Asserts if the validation message array supplied
        /// is stored on the childresults
        /// 
        /// Using same InstanceEquals - Assert.AreSame
        /// </summary>
        /// <param name="result"></param>
        /// <param name="msgs"></param>
        public static void AssertContainSameMessages(ValidationResult result, IValidationMessage[] msgs)
        {
            AssertContainMessages(result, msgs.Length);

            // A fresh GetMessages call is indexed in step with msgs; the count check above keeps
            // that access in range.
            IValidationMessage[] msgsFound = result.GetMessages();
            for (int i = 0; i < msgs.Length; i++)
            {
                // Only asserting if we have same instances
                Assert.AreSame(msgs[i], msgsFound[i], "Asserting messages positioning");
            }
        }

        /// <summary>
        /// Asserts if the validation message array supplied
        /// is stored on the childresults
        /// 
        /// Using Equals - Assert.AreEqual against each
        /// IValidationMessage
        /// </summary>
        /// <param name="result"></param>
        /// <param name="msgs"></param>
        public static void AssertContainEqualMessages(ValidationResult result, IValidationMessage[] msgs)
        {
            AssertContainMessages(result, msgs.Length);

            IValidationMessage[] msgsFound = result.GetMessages();
            for (int i = 0; i < msgs.Length; i++)
            {
                // Text and type are compared rather than instances, so an expected message built
                // separately with the same text and type still matches.
                Assert.AreEqual(msgs[i].GetValidationMessageText(), msgsFound[i].GetValidationMessageText(), "Asserting messages positioning");
                Assert.AreEqual(msgs[i].GetValidationMessageType(), msgsFound[i].GetValidationMessageType(), "Asserting messages positioning");
            }
        }

        public static void AssertContainMessages(ValidationResult result, int count)
        {
            // Presence is checked both through the HasMessages flag and through a non-null
            // GetMessages array, so the flag and the array must agree.
            Assert.IsTrue(result.HasMessages(), "Should contain messages.");
            Assert.IsNotNull(result.GetMessages(), "Should contain messages.");
            Assert.AreEqual(count, result.GetMessages().Length, "Should contain the supplied number of messages.");
        }

        public static void AssertDoesNotContainsChildResults(ValidationResult result)
        {
            Assert.IsFalse(result.HasChildResults(), "Should not contain child results.");
            // An empty result must return null from GetChildResults, not an empty array; a result
            // holding a zero-length array would fail the IsNull check.
            Assert.IsNull(result.GetChildResults(), "Should not contain child results.");
        }

        public static void AssertDoesNotContainMessages(ValidationResult result)
        {
            Assert.IsFalse(result.HasMessages(), "Should not contain messages.");
            Assert.IsNull(result.GetMessages(), "Should not contain messages.");
        }

        public static void AssertDoesNotContainMessages(IValidatable owner, ValidationResult result)
        {
            // Combines an owner identity check with the empty-messages check, and leaves child
            // results unexamined.
            Assert.AreSame(owner, result.Owner);
            AssertDoesNotContainMessages(result);
        }

        public static void AssertValidationResult(ValidationResult result, IValidatable owner, bool hasChildValidationResults, bool hasMessages)
        {
            // Only the flags are compared, not counts or contents, so any number of messages
            // satisfies hasMessages set to true.
            Assert.AreSame(owner, result.Owner);
            Assert.AreEqual(hasChildValidationResults, result.HasChildResults());
            Assert.AreEqual(hasMessages, result.HasMessages());
        }

        public static void AssertValidationResult(ValidationResult result, IValidatable owner, bool hasChildValidationResults, IValidationMessage[] msgs)
        {
            Assert.AreSame(owner, result.Owner);
            Assert.AreEqual(hasChildValidationResults, result.HasChildResults());
            // AssertContainEqualMessages also requires HasMessages to be true, so an empty msgs
            // array cannot describe a message-free result here.
            AssertContainEqualMessages(result, msgs);
        }

        /// <summary>
        /// Asserts if the 2 validation results supplied have the same state (message, ownerIds, ...)
        /// </summary>
        /// <param name="actualResult"></param>
        /// <param name="expectedResult"></param>
        public static void AssertValidationResult(ValidationResult actualResult, ValidationResult expectedResult)
        {
            // A null expected Owner or an empty expected OwnerId skips that check, which lets the
            // expected result specify just one of the two.
            if (expectedResult.Owner != null) Assert.AreSame(expectedResult.Owner, actualResult.Owner, "Comparing Owner");
            if (!string.IsNullOrEmpty(expectedResult.OwnerId)) Assert.AreEqual(expectedResult.OwnerId, actualResult.OwnerId, "Comparing OwnerId");

            IValidationMessage[] expectedMsgs = expectedResult.GetMessages();
            IValidationMessage[] actualMsgs = actualResult.GetMessages();
            // The null-ness of the message arrays must match on both sides, mirroring how an empty
            // result returns null.
            if (expectedMsgs != null)
            {
                Assert.IsNotNull(actualMsgs);
            }
            else
            {
                Assert.IsNull(actualMsgs);
            }

            if (expectedResult.HasMessages())
            {
                Assert.IsTrue(actualResult.HasMessages());
                Assert.AreEqual(expectedMsgs.Length, actualMsgs.Length, "Comparing messages length");

                // Messages are matched by index on text and type, so order matters: expected [A,
                // B] against actual [B, A] fails at i = 0.
                for (int i = 0; i < expectedMsgs.Length; i++)
                {
                    Assert.AreEqual(expectedMsgs[i].GetValidationMessageText(), actualMsgs[i].GetValidationMessageText());
                    Assert.AreEqual(expectedMsgs[i].GetValidationMessageType(), actualMsgs[i].GetValidationMessageType());
                }
            }
            else
            {
                Assert.IsFalse(actualResult.HasMessages());
            }

            // Child results get the same null-matching and flag checks that are applied to
            // messages above.
            ValidationResult[] expectedChilds = expectedResult.GetChildResults();
            ValidationResult[] actualChilds = actualResult.GetChildResults();
            if (expectedChilds != null)
            {
                Assert.IsNotNull(actualChilds);
            }
            else
            {
                Assert.IsNull(actualChilds);
            }

            if (expectedResult.HasChildResults())
            {
                Assert.IsTrue(actualResult.HasChildResults());
                Assert.AreEqual(expectedChilds.Length, actualChilds.Length, "Comparing messages length");

                for (int i = 0; i < expectedChilds.Length; i++)
                {
                    // Recursion descends depth-first: for a parent with two children that each
                    // hold one message, child 0's subtree is fully checked before child 1's.
                    AssertValidationResult(actualChilds[i], expectedChilds[i]);
                }
            }
            else
            {
                Assert.IsFalse(actualResult.HasChildResults());
            }
        }

        public static void AssertValidationResult(ValidationResult result, int msgsCount, int childResultsCount)
        {
            // A zero or negative count means the matching array must be null; for example,
            // (result, 2, 0) requires exactly two messages and a null child-results array.
            if (msgsCount > 0)
            {
                AssertContainMessages(result, msgsCount);
            }
            else
            {
                AssertDoesNotContainMessages(result);
            }

            if (childResultsCount > 0)
            {
                AssertContainChildResults(result, childResultsCount);
            }
            else
            {
                AssertDoesNotContainsChildResults(result);
            }
        }

        public static void AssertValidationResult(ValidationResult result, string ownerId, int msgsCount, int childResultsCount)
        {
            // OwnerId is compared by value, whereas the IValidatable overload below compares Owner
            // by reference.
            Assert.AreEqual(ownerId, result.OwnerId);
            AssertValidationResult(result, msgsCount, childResultsCount);
        }

        public static void AssertValidationResult(ValidationResult result, IValidatable owner, int msgsCount, int childResultsCount)
        {
            Assert.AreSame(owner, result.Owner);
            AssertValidationResult(result, msgsCount, childResultsCount);
        }
        #endregion
    }
}
