/*
 * Loads log4net settings once before the tests in this namespace run.
 */
using System.IO;
using log4net;
using log4net.Core;
using log4net.Config;

namespace LanlaTec.PropertiesManagement.Tests
{
    [global::NUnit.Framework.SetUpFixture]
    public class SetUpClass
    {
        [global::NUnit.Framework.OneTimeSetUp]
        public void SetUp()
        {
            // The relative file name is resolved against the working directory.
            XmlConfigurator.Configure(new System.IO.FileInfo("log4net.config"));
        }
    }
}
