namespace Clap.Core.ObjectModel {
    public class Switch {
        #region Variables
        private ArgumentCollection _arguments;
        #endregion

        #region Properties
        public ArgumentCollection Arguments {
            get {
                if (_arguments == null) {
                    lock (this) {
                        if (_arguments == null) {
                            _arguments = new ArgumentCollection();
                        }
                    }
                }
                return _arguments;
            }
        }
        /// <summary>
        /// Gets if this instance has arguments.
        /// </summary>
        public bool HasArguments {
            get { 
                return Arguments != null && Arguments.Count > 0; 
            }
        }
        /// <summary>
        /// Gets or sets the switch info.
        /// </summary>
        /// <value>The info.</value>
        public SwitchInfo Info {
            get;
            set;
        }
        /// <summary>
        /// Gets or sets the switch string.
        /// </summary>
        /// <value>The switch string.</value>
        public string SwitchString {
            get;
            set;
        }
        /// <summary>
        /// Gets or sets the unparsed value.
        /// </summary>
        /// <value>The unparsed value.</value>
        public string UnparsedValue {
            get;
            set;
        }
        #endregion
    }
}
