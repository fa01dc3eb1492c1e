/*
 * Loads an EnvRide project from XML and produces one output configuration file for each selected
 * environment. Deserialize reads the project with a shared XmlSerializer, records the project
 * file's directory as BaseDirectory and links each environment back to the project. Process
 * resolves and loads the source config file once and picks either one named environment or all of
 * them. It hands each one to DoProcessEnvironment, which settles the output path, lets the
 * environment write the file with its overrides, and then rewrites the file with ${key}
 * placeholders replaced. Relative config and output paths depend on BaseDirectory being set first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.Text;
using System.Text.RegularExpressions;

namespace EnvRide.Core.ObjectModel
{
    [Serializable]
    public class EnvRideProject
    {
        /// <summary>
        /// Each placeholder key is wrapped as ${key} and must match this whole pattern before it is
        /// substituted.
        /// </summary>
        private const string PLACE_HOLDER_REGEX = @"^\$\{[\a-zA-Z\d-_]+\}$";
        /// <summary>
        /// Built once for the type and reused by every Deserialize call.
        /// </summary>
        private static readonly XmlSerializer _serializer = new XmlSerializer(typeof(EnvRideProject));
        private EnvironmentCollection _environments;
        private string _projectFileDirectory;

        /// <summary>
        /// The key is the name between ${ and }, and the value is the replacement text; the field
        /// is excluded from serialization and is filled by callers.
        /// </summary>
        [NonSerialized] private Dictionary<string, string> _placeHolders = new Dictionary<string, string>();

        [XmlIgnore]
        public Dictionary<string, string> Placeholders
        {
            get
            {
                // Recreated lazily when the field is null, so callers never receive null.
                if (_placeHolders == null) 
                    _placeHolders = new Dictionary<string, string>();

                return _placeHolders;
            }
        }

        [XmlIgnore]
        public string BaseDirectory
        {
            get { return _projectFileDirectory; }
            set
            {
                // A non-null value must name an existing directory or DirectoryNotFoundException
                // is thrown; null is stored unchecked. Deserialize passes the directory of the
                // project file.
                if (value != null)
                {
                    if (!Directory.Exists(value))
                        _projectFileDirectory = Path.GetDirectoryName(value);

                    if (!Directory.Exists(value))
                        throw new DirectoryNotFoundException(string.Format("The project file directory \"{0}\" was not found!", value));
                }

                _projectFileDirectory = value;
            }
        }

        /// <summary>
        /// When null, Environment saves through XmlDocument's own encoding handling, and
        /// placeholder text is read and written as UTF-8 without a byte order mark.
        /// </summary>
        [XmlIgnore]
        public Encoding Encoding { get; set; }

        [XmlAttribute("configFileName")]
        public string ConfigFilePath { get; set; } 

        [XmlAttribute("defaultEnvironmentName")]
        public string DefaultEnvironmentName { get; set; } 

        public EnvironmentCollection Environments
        {
            get { return _environments; }
            set { _environments = value; }
        }

        /// <summary>
        /// Composite format string whose {0} receives the environment name, e.g. "out\{0}.config"
        /// with the name "Prod" gives "out\Prod.config".
        /// </summary>
        [XmlAttribute("outputPathMask")]
        public string OutputPathMask { get; set; }


        public static EnvRideProject Deserialize(string projectFilePath)
        {
            EnvRideProject project = null;

            using (var stream = new FileStream(projectFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                project = (EnvRideProject)_serializer.Deserialize(stream);
                // Relative config and output paths of this project are later resolved against this
                // directory.
                project.BaseDirectory = Path.GetDirectoryName(stream.Name);
            }

            if (project.Environments != null)
            {
                // The back-reference lets an environment find sibling base environments and the
                // project's Encoding.
                foreach (var environment in project.Environments)
                {
                    environment.Project = project;
                }
            }

            return project;
        }

        private void DoProcessEnvironment(string outputFilePath, XmlDocument configFile, Environment environment, bool forceOutputDirMask)
        {
            // The mask is used when forced, or when neither the caller nor the environment
            // supplies a path; otherwise a caller-supplied path wins over the environment's own.
            if (forceOutputDirMask || (string.IsNullOrEmpty(outputFilePath) && string.IsNullOrEmpty(environment.OutputFilePath)))
            {
                if (string.IsNullOrEmpty(this.OutputPathMask))
                    throw new InvalidOperationException("The output file path was not supplied and there isn´t a valid OutputFileMask at the project!");

                outputFilePath = this.GetMaskedOutputFilePath(environment);
            }

            // This overwrites the environment's stored path, so the value carries over to later
            // Process calls on the same object.
            if (!string.IsNullOrEmpty(outputFilePath))
                environment.OutputFilePath = outputFilePath;

            // Relative output paths are anchored at the project directory rather than the current
            // directory.
            if (!Path.IsPathRooted(environment.OutputFilePath))
            {
                environment.OutputFilePath = Path.Combine(BaseDirectory, environment.OutputFilePath);
            }

            // Writes the config and applies overrides to the output file; the placeholder
            // substitution below works on that written file.
            environment.Process(configFile);


            if (Placeholders != null && Placeholders.Count > 0)
            {
                string result = null;
                // Without a project Encoding, the text is read and rewritten as UTF-8 with no byte
                // order mark.
                Encoding encoding = this.Encoding ?? new UTF8Encoding(false);
                using (StreamReader sr = new StreamReader(environment.OutputFilePath, encoding))
                {
                    result = sr.ReadToEnd();
                }
                
                foreach (KeyValuePair<string, string> pair in Placeholders)
                {
                    // An invalid key stops processing with ArgumentException, after the
                    // substitutions for earlier keys have already been written to the file.
                    if (!Regex.IsMatch("${" + pair.Key + "}", PLACE_HOLDER_REGEX))
                        throw new ArgumentException(string.Format("PlaceHolder \"{0}\" does not match regex \"{1}\"!", pair.Key, PLACE_HOLDER_REGEX));
                    
                    // The key is inserted unescaped into the pattern, and every occurrence of
                    // ${key} in the text is replaced.
                    string regex = @"\$\{" + pair.Key + @"\}";
                    result = Regex.Replace(result, regex, pair.Value);

                    // Passing false overwrites the output file instead of appending to it.
                    using (StreamWriter sw = new StreamWriter(environment.OutputFilePath, false, encoding))
                    {
                        sw.Write(result);
                    }
                }


            }
        }

        public string GetMaskedOutputFilePath(Environment environment)
        {
            // Only the environment name is supplied as an argument, so the mask can refer to {0}
            // alone.
            return string.Format(this.OutputPathMask, environment.Name);
        }

        /// <summary>
        /// Each overload forwards to the three-argument Process and leaves the omitted arguments
        /// null or false.
        /// </summary>
        public void Process()
        {
            this.Process(null);
        }

        public void Process(bool forceOutputDirMask)
        {
            this.Process(null, null, forceOutputDirMask);
        }

        public void Process(string environmentName)
        {
            this.Process(environmentName, null);
        }

        public void Process(string environmentName, string outputFilePath)
        {
            this.Process(environmentName, outputFilePath, false);
        }

        public void Process(string environmentName, string outputFilePath, bool forceOutputDirMask)
        {
            if (this.Environments == null || this.Environments.Count == 0)
                throw new InvalidOperationException("There are no Environments specified!");

            // Thrown only when all four hold: a path is given, no environment name is given, no
            // mask is set and there is more than one environment.
            if (!string.IsNullOrEmpty(outputFilePath)
                && string.IsNullOrEmpty(environmentName)
                && string.IsNullOrEmpty(OutputPathMask)
                && this.Environments.Count > 1)
            {
                throw new ArgumentException("Cannot specify the outputFilePath without specifing the environmentName and OutputPathMask argument and having more than one Environment! Otherwise all the environments will have the same output file!");
            }

            // The resolved absolute path is stored back into ConfigFilePath, so later calls see
            // the absolute form.
            if (!Path.IsPathRooted(this.ConfigFilePath))
            {
                this.ConfigFilePath = Path.Combine(this.BaseDirectory, this.ConfigFilePath);
            }

            this.ConfigFilePath = Path.GetFullPath(this.ConfigFilePath);

            XmlDocument configFile = new XmlDocument();
            XmlReaderSettings settings = new XmlReaderSettings();
            // DTDs are allowed in the source config, and with a null resolver no external
            // resources are fetched.
            settings.ProhibitDtd = false;
            settings.XmlResolver = null;

            using (var stream = new FileStream(this.ConfigFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            using (var reader = XmlReader.Create(stream, settings))
            {
                // Loaded once and shared by every environment processed below; each environment
                // saves this document unchanged and then edits its own output file.
                configFile.Load(reader);
            }

            if (!string.IsNullOrEmpty(environmentName))
            {
                // Names match case-insensitively, and SingleOrDefault throws if two environments
                // share the same name.
                Environment env = this._environments
                    .Where(e => e.Name.Equals(environmentName, StringComparison.InvariantCultureIgnoreCase))
                    .SingleOrDefault();
                
                if (env == null)
                {
                    // An unknown name falls back to DefaultEnvironmentName with a console notice;
                    // without a default, or if the default is also missing,
                    // InvalidOperationException is thrown.
                    if (!string.IsNullOrEmpty(DefaultEnvironmentName))
                    {
                        Console.WriteLine(string.Format("{0} was not found on file \"{1}\"! Using the \"{2}\" environment instead!", 
                            environmentName, this.BaseDirectory, DefaultEnvironmentName));

                        env = this._environments.Where(e => e.Name.Equals(DefaultEnvironmentName, StringComparison.InvariantCultureIgnoreCase)).SingleOrDefault();
                        
                        if (env == null)
                            throw new InvalidOperationException(string.Format("Environment named \"{0}\" does not exist!", DefaultEnvironmentName));
                    }
                    else
                        throw new InvalidOperationException(string.Format("Environment named \"{0}\" does not exist and there is no default environment!", environmentName));
                }

                DoProcessEnvironment(outputFilePath, configFile, env, forceOutputDirMask);
            }
            else
            {
                // With no name given, each environment is processed in collection order with the
                // same outputFilePath argument.
                foreach (Environment environment in this._environments)
                {
                    this.DoProcessEnvironment(outputFilePath, configFile, environment, forceOutputDirMask);
                }
            }
        }
    }
}
