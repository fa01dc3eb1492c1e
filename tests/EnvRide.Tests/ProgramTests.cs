/*
 * Runs the command-line entry point inside a temporary folder that holds a config file and a
 * project file with two environments, then reads the written files to check overrides, switches
 * and failures. SetUp makes that folder the working directory, so every file is named relatively.
 * Run redirects the console so a test can check both the returned success flag and the printed
 * text.
 */
using System;
using System.IO;
using EnvRide.CommandLine;
using NUnit.Framework;

namespace EnvRide.Tests
{
    [TestFixture]
    public class ProgramTests
    {
        /// <summary>
        /// This is the source config that the overrides act on. The Owner value is a placeholder
        /// that only the /p: switch fills in, and the trace element is what Prod removes.
        /// </summary>
        private const string CONFIG = @"<?xml version=""1.0"" encoding=""utf-8""?>
<configuration>
  <appSettings>
    <add key=""Url"" value=""http://localhost"" />
    <add key=""Debug"" value=""true"" />
    <add key=""Owner"" value=""${Owner}"" />
  </appSettings>
  <trace enabled=""true"" />
</configuration>";

        /// <summary>
        /// Format string whose only item, {0}, receives extra root attributes, so a test can add or
        /// drop defaultEnvironmentName. Prod names Dev as its base, so Dev's overrides run first:
        /// Prod's ReplaceElement finds the Env entry only because Dev's AppendChild added it.
        /// </summary>
        private const string PROJECT = @"<?xml version=""1.0"" encoding=""utf-8""?>
<EnvRideProject configFileName=""App.config"" {0}>
  <Environments>
    <Environment name=""Dev"" outputFilePath=""Dev.config"">
      <ElementOverrides>
        <ElementOverride xpath=""/configuration/appSettings"" overrideMode=""AppendChild""><add key=""Env"" value=""Dev"" /></ElementOverride>
      </ElementOverrides>
      <AttributeOverrides>
        <AttributeOverride xpath=""/configuration/appSettings/add[@key='Url']"" attributeName=""value"" newValue=""http://dev"" overrideMode=""ReplaceValue"" />
      </AttributeOverrides>
    </Environment>
    <Environment name=""Prod"" outputFilePath=""Prod.config"" baseEnvironmentName=""Dev"">
      <ElementOverrides>
        <ElementOverride xpath=""/configuration/appSettings/add[@key='Env']"" overrideMode=""ReplaceElement""><add key=""Env"" value=""Prod"" /></ElementOverride>
        <ElementOverride xpath=""/configuration/appSettings"" childElementXpath=""add[@key='Debug']"" overrideMode=""RemoveChild"" />
        <ElementOverride xpath=""/configuration/trace"" overrideMode=""RemoveElement"" />
      </ElementOverrides>
      <AttributeOverrides>
        <AttributeOverride xpath=""/configuration/appSettings"" attributeName=""env"" newValue=""prod"" overrideMode=""AppendAttribute"" />
        <AttributeOverride xpath=""/configuration/appSettings/add[@key='Owner']"" attributeName=""value"" overrideMode=""RemoveAttribute"" />
      </AttributeOverrides>
    </Environment>
  </Environments>
</EnvRideProject>";

        private string _dir;
        private string _currentDirectory;

        [SetUp]
        public void SetUp()
        {
            // A random folder name keeps each test's files apart from every other test's.
            _dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(_dir);
            // A rooted path starts with '/', which the command line takes for a switch: run from the folder.
            _currentDirectory = System.Environment.CurrentDirectory;
            System.Environment.CurrentDirectory = _dir;
            File.WriteAllText("App.config", CONFIG);
            WriteProject(@"defaultEnvironmentName=""Dev""");
        }

        [TearDown]
        public void TearDown()
        {
            // Restored before the delete so the folder is no longer the working directory when it
            // is removed.
            System.Environment.CurrentDirectory = _currentDirectory;
            Directory.Delete(_dir, true);
        }

        private string WriteProject(string projectAttributes)
        {
            File.WriteAllText("Project.xml", string.Format(PROJECT, projectAttributes));
            return "Project.xml";
        }

        private string Run(params string[] args)
        {
            return Run(true, args);
        }

        private string Run(bool expectedResult, params string[] args)
        {
            var output = new StringWriter();
            // Console.Out is restored in finally, so a failing assertion never leaves later tests
            // writing into this writer. The captured text is also the assertion message, which
            // shows what the tool printed when the result is wrong.
            var stdout = Console.Out;
            Console.SetOut(output);
            try
            {
                Assert.AreEqual(expectedResult, Program.DoMain(args), output.ToString());
            }
            finally
            {
                Console.SetOut(stdout);
            }
            return output.ToString();
        }

        [Test]
        public void ProcessesEveryEnvironmentWithItsBaseFirst()
        {
            Run("Project.xml");

            var dev = File.ReadAllText("Dev.config");
            StringAssert.Contains(@"<add key=""Url"" value=""http://dev"" />", dev);
            StringAssert.Contains(@"<add key=""Env"" value=""Dev"" />", dev);
            StringAssert.Contains(@"<add key=""Debug""", dev);

            var prod = File.ReadAllText("Prod.config");
            // Prod starts from Dev's result. The Url that Dev replaced stays, the Env entry Dev
            // appended is replaced, Owner loses its value attribute and keeps only its key, and
            // Debug and trace are gone.
            StringAssert.Contains(@"<appSettings env=""prod"">", prod);
            StringAssert.Contains(@"<add key=""Url"" value=""http://dev"" />", prod);
            StringAssert.Contains(@"<add key=""Env"" value=""Prod"" />", prod);
            StringAssert.Contains(@"<add key=""Owner"" />", prod);
            StringAssert.DoesNotContain("Debug", prod);
            StringAssert.DoesNotContain("trace", prod);

            // A comma in the project file name is part of the name.
            File.Move("Project.xml", "Project,1.xml");
            // Deleted first, so the file existing afterwards proves the second run wrote it.
            File.Delete("Dev.config");
            Run("Project,1.xml");
            Assert.IsTrue(File.Exists("Dev.config"));
        }

        [Test]
        public void EnvironmentSwitchProcessesOnlyThatEnvironmentToTheGivenFile()
        {
            // The env value is a single argument of the form name,path. Only Prod is processed and
            // written to Other.config. Its Env entry shows Dev was applied as its base, even
            // though Dev.config is not written.
            Run("Project.xml", "/env=Prod," + "Other.config");

            StringAssert.Contains(@"<add key=""Env"" value=""Prod"" />", File.ReadAllText("Other.config"));
            Assert.IsFalse(File.Exists("Dev.config"));
            Assert.IsFalse(File.Exists("Prod.config"));

            // The same switch may be given twice.
            Run("Project.xml", "/env=Dev", "/env=Dev");
            Assert.IsTrue(File.Exists("Dev.config"));
        }

        [Test]
        public void UnknownEnvironmentFallsBackToTheDefaultOrFails()
        {
            // An unknown environment prints a warning and falls back to the project's default, and
            // the run still returns success.
            StringAssert.Contains("Using the \"Dev\" environment instead!", Run("Project.xml", "/env=Test"));
            StringAssert.Contains(@"<add key=""Env"" value=""Dev"" />", File.ReadAllText("Dev.config"));

            // Without defaultEnvironmentName the same switch makes DoMain throw instead of
            // returning false, so it is called directly rather than through Run.
            var ex = Assert.Throws<InvalidOperationException>(() => Program.DoMain(new[] { WriteProject(string.Empty), "/env=Test" }));
            StringAssert.Contains("there is no default environment", ex.Message);
        }

        [Test]
        public void ConfigFileSwitchOverridesTheProjectConfigFile()
        {
            // The copy differs only in its trace element, so finding the bare element in
            // Dev.config proves that /conf replaced the project's configFileName.
            File.WriteAllText("Other.config", CONFIG.Replace("<trace enabled=\"true\" />", "<trace />"));

            Run("Project.xml", "/conf=Other.config", "/env=Dev");

            StringAssert.Contains("<trace />", File.ReadAllText("Dev.config"));
        }

        [Test]
        public void MaskSwitchWritesEveryEnvironmentToTheMask()
        {
            // The {0} in the mask takes the environment name, giving Dev.masked.xml and
            // Prod.masked.xml. The mask is used instead of each outputFilePath, so Dev.config is
            // not written.
            Run("Project.xml", "/mask=" + "{0}.masked.xml");

            StringAssert.Contains(@"value=""Dev""", File.ReadAllText("Dev.masked.xml"));
            StringAssert.Contains(@"value=""Prod""", File.ReadAllText("Prod.masked.xml"));
            Assert.IsFalse(File.Exists("Dev.config"));
        }

        [Test]
        public void NoOutputFileAndNoMaskFails()
        {
            // Only Dev loses its outputFilePath. With no mask either, the run throws.
            File.WriteAllText("Project.xml", File.ReadAllText("Project.xml").Replace(@" outputFilePath=""Dev.config""", string.Empty));

            var ex = Assert.Throws<InvalidOperationException>(() => Program.DoMain(new[] { "Project.xml" }));
            StringAssert.Contains("The output file path was not supplied", ex.Message);
        }

        [Test]
        public void PlaceholderSwitchReplacesPlaceholders()
        {
            // The /p:Name=Value switch fills the matching ${Name} placeholder in the config.
            Run("Project.xml", "/p:Owner=Ops", "/env=Dev");

            StringAssert.Contains(@"<add key=""Owner"" value=""Ops"" />", File.ReadAllText("Dev.config"));

            // A name containing a closing brace fails the placeholder-name pattern and throws
            // ArgumentException.
            var ex = Assert.Throws<ArgumentException>(() => Program.DoMain(new[] { "Project.xml", "/p:Owner}=Ops", "/env=Dev" }));
            StringAssert.StartsWith("PlaceHolder \"Owner}\" does not match regex", ex.Message);
        }

        [Test]
        public void EncodingSwitchWritesTheOutputInThatEncoding()
        {
            // Each encoding overwrites Dev.config. The non-ASCII value, which both encodings can
            // hold, checks that the character survives the write.
            foreach (var name in new[] { "utf-16", "iso-8859-1" })
            {
                Run("Project.xml", "/enc=" + name, "/p:Owner=Zo\u00eb", "/env=Dev");

                // The bytes are decoded with the same encoding and any leading byte order mark is
                // trimmed, so the text must open with an XML declaration that names that encoding.
                var text = System.Text.Encoding.GetEncoding(name).GetString(File.ReadAllBytes("Dev.config")).TrimStart('\uFEFF');
                StringAssert.StartsWith(string.Format(@"<?xml version=""1.0"" encoding=""{0}""?>", name), text);
                StringAssert.Contains("<add key=\"Owner\" value=\"Zo\u00eb\" />", text);
            }
        }

        [Test]
        public void HelpPrintsTheUsage()
        {
            // Both /help and /? print the usage text and return success.
            StringAssert.Contains("[/OutputPathMask or /mask] => Specifies the output path mask.", Run("/help"));
            StringAssert.Contains("# EnvRide CommandLine Tool #", Run("/?"));
        }

        [Test]
        public void BadCommandLineListsItsErrors()
        {
            // Expects false. The errors are printed one per line instead of thrown, covering both
            // the unknown switch and the missing project file argument.
            var output = Run(false, "/bogus", "/env");

            StringAssert.Contains("- InvalidSwitch: Invalid switch: /bogus", output);
            StringAssert.Contains("- RequiredArgument: Argument \"ProjectFile\" its required!", output);
        }
    }
}
