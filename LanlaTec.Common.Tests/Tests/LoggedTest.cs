/*
 * NUnit fixture checking that log4net events reach the Appender inherited from LoggedBaseTest.
 * Each test expects the Appender to hold no events before it logs, then exactly one event after it
 * logs.
 */
namespace LanlaTec.Common.Tests.Tests
{
    using NUnit.Framework;

    [TestFixture]
    public class LoggedTest : LoggedBaseTest
    {
        /// <summary>
        /// Fetched once when the class is initialised, before any test runs, so StaticLogger checks
        /// that a logger obtained before test setup still reports to the Appender.
        /// </summary>
        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger("StaticLogger");

        #region Tests

        [Test]
        public void LogCreatedDuringTestExecution()
        {
            log4net.ILog logger = log4net.LogManager.GetLogger("Logger");

            Assert.AreEqual(0, Appender.GetEvents().Length);
            logger.Debug("Some Message");
            Assert.AreEqual(1, Appender.GetEvents().Length);
        }

        [Test]
        public void StaticLogger()
        {
            Assert.AreEqual(0, Appender.GetEvents().Length);
            _logger.Debug("Some Message");
            Assert.AreEqual(1, Appender.GetEvents().Length);
        }

        #endregion
    }
}
