using System.Linq;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Core;
using log4net.Repository.Hierarchy;
using NUnit.Framework;

namespace LanlaTec.Common.Tests
{
    /// <summary>
    /// Base class for tests that assert on what was logged: a MemoryAppender catches every event logged during each test.
    /// </summary>
    public abstract class LoggedBaseTest
    {

        #region Properties

        /// <summary>
        /// Gets the appender holding the events logged during the current test
        /// </summary>
        protected MemoryAppender Appender { get; private set; }

        #endregion



        #region Methods

        [SetUp]
        public virtual void SetUp()
        {
            Appender = new MemoryAppender();
            BasicConfigurator.Configure(LogManager.GetRepository(typeof(LoggedBaseTest).Assembly), Appender);
        }

        [TearDown]
        public virtual void TearDown()
        {
            ((Hierarchy)LogManager.GetRepository(typeof(LoggedBaseTest).Assembly)).Root.RemoveAppender(Appender);
            Appender.Clear();
        }

        protected void AssertContainsLoggedMessages(Level level, string message)
        {
            Assert.IsTrue(
                Appender.GetEvents().Any(e => e.Level == level && e.RenderedMessage == message),
                string.Format("Should have logged the {0} message: {1}", level, message));
        }

        protected void AssertDoesNotContainsLoggedMessages(Level level)
        {
            Assert.IsFalse(
                Appender.GetEvents().Any(e => e.Level == level),
                string.Format("Should not have logged {0} messages.", level));
        }

        #endregion

    }
}
