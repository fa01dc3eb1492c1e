using System;

namespace Clap.Core.ObjectModel {
    public abstract class Info {
        #region Variables
        private string name;
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        public string Description {
            get;
            set;
        }
        /// <summary>
        /// Gets or sets if this item is required.
        /// </summary>
        public bool IsRequired {
            get;
            set;
        }
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name {
            get { return name; }
            set {
                name = value;
            }
        }
        #endregion

        #region Constructors
        public Info() { }
        public Info(String name) : this(name, false) { }
        public Info(String name, Boolean isRequired) : this(name, isRequired, null) { }
        public Info(String name, Boolean isRequired, String description) {
            if (String.IsNullOrEmpty(name)) {
                throw new ArgumentNullException("name");
            }
            Name = name;
            Description = description;
            IsRequired = isRequired;
        }
        #endregion
    }
}
