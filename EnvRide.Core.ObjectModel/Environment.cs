/*
 * Describes one target environment and produces its output file. The base config document is saved
 * to OutputFilePath, and then element and attribute overrides are applied to that file, starting
 * with those of the base environment chain. A base environment is resolved lazily by name, either
 * from the owning project or from another project file, and then cached. The Project
 * back-reference, set by EnvRideProject.Deserialize, supplies both that lookup and the output
 * encoding.
 */
using System;
using System.Xml.Serialization;
using System.IO;
using System.Xml;

namespace EnvRide.Core.ObjectModel
{
    [Serializable]
    public class Environment
    {
        private AttributeOverrideCollection _attributeOverrides;
        private ElementOverrideCollection _elementOverrides;
        /// <summary>
        /// Cache for BaseEnvironment; it stays null when no base name is set.
        /// </summary>
        private Environment _baseEnvironment;

        public AttributeOverrideCollection AttributeOverrides
        {
            get { return _attributeOverrides; }
            set { _attributeOverrides = value; }
        }

        [XmlIgnore]
        public Environment BaseEnvironment
        {
            get
            {
                // Resolved only on first access; later calls return the cached instance.
                if (_baseEnvironment == null && !string.IsNullOrEmpty(this.BaseEnvironmentName))
                {
                    EnvRideProject project = null;
                    if (!string.IsNullOrEmpty(this.BaseProjectFilePath))
                    {
                        // Loads a separate project whose environments get that project as their
                        // Project.
                        project = EnvRideProject.Deserialize(this.BaseProjectFilePath);
                    }
                    else
                        project = this.Project;

                    // Looks up the base environment by name through the collection indexer; a null
                    // result throws below.
                    _baseEnvironment = project.Environments[this.BaseEnvironmentName];
                    
                    if (_baseEnvironment == null)
                        throw new InvalidOperationException(string.Format("Could not find the base environment named \"{0}\" for the \"{1}\"!",
                            this.BaseEnvironmentName,
                            this.Name));
                }

                return _baseEnvironment;
            }
        }

        [XmlAttribute("baseEnvironmentName")]
        public string BaseEnvironmentName { get; set; }

        [XmlAttribute("baseProjectFilePath")]
        public string BaseProjectFilePath { get; set; }

        public ElementOverrideCollection ElementOverrides
        {
            get { return _elementOverrides; }
            set { _elementOverrides = value; }
        }

        /// <summary>
        /// Reading this triggers the lazy resolution, so it can load a project file or throw.
        /// </summary>
        public bool HasBaseEnvironment
        {
            get { return this.BaseEnvironment != null; }
        }

        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlAttribute("outputFilePath")]
        public string OutputFilePath { get; set; }

        [XmlIgnore]
        public EnvRideProject Project { get; set; }

        public void ApplyOverrides(string filePath)
        {
            // Base overrides run first and save to the same file, so this environment's overrides
            // are applied on top of them.
            if (this.HasBaseEnvironment)
            {
                this.BaseEnvironment.ApplyOverrides(filePath);
            }

            // With no overrides at this level, the file is left as written.
            if ((_attributeOverrides != null && _attributeOverrides.Count > 0)
                || (_elementOverrides != null && _elementOverrides.Count > 0))
            {
                XmlDocument configFile = new XmlDocument();
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.ProhibitDtd = false;
                settings.XmlResolver = null;
                // The file is reloaded from disk because the base level may have just rewritten
                // it.
                using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                using (var reader = XmlReader.Create(stream, settings))
                {
                    configFile.Load(reader);
                }

                // Element overrides run before attribute overrides.
                if (_elementOverrides != null)
                {
                    foreach (ElementOverride elemOverride in _elementOverrides)
                    {
                        elemOverride.Process(configFile);
                    }
                }

                if (_attributeOverrides != null)
                {
                    foreach (AttributeOverride attributeOverride in _attributeOverrides)
                    {
                        attributeOverride.Process(configFile);
                    }
                }

                Save(configFile, filePath);
            }
        }

        private void Save(XmlDocument configFile, string filePath)
        {
            // Without a project or a project encoding, XmlDocument chooses the encoding itself.
            if (this.Project == null || this.Project.Encoding == null)
            {
                configFile.Save(filePath);
                return;
            }

            // The writer's encoding replaces the one of the XML declaration.
            using (var writer = new StreamWriter(filePath, false, this.Project.Encoding))
            {
                configFile.Save(writer);
            }
        }

        public void Process(XmlDocument baseConfigFile)
        {
            if (baseConfigFile == null)
                throw new ArgumentNullException("baseConfigFile");

            // Resolved against the current directory and stored back; DoProcessEnvironment has
            // normally already rooted it at the project directory.
            this.OutputFilePath = Path.GetFullPath(this.OutputFilePath);
            // The unchanged base document becomes the starting file, which ApplyOverrides then
            // reloads and edits.
            Save(baseConfigFile, OutputFilePath);
            ApplyOverrides(OutputFilePath);
        }
    }
}
