/*
 * Holds the arguments and switches produced by parsing, each created on first read through a
 * double-checked lock, so concurrent first readers share one instance and an untouched property
 * never allocates.
 */
namespace Clap.Core.ObjectModel {
    public class ClapDescriptorParseResult {
        #region Variables
        private ArgumentCollection _arguments;
        private SwitchCollection _switches;
        #endregion

        #region Properties
        /// <summary>
        /// Gets arguments.
        /// </summary>
        public ArgumentCollection Arguments {
            get {
                if (_arguments == null) {
                    lock (this) {
                        // Re-checked inside the lock because another thread may have created the
                        // collection between the outer test and taking the lock.
                        if (_arguments == null) {
                            _arguments = new ArgumentCollection();
                        }
                    }
                }
                return _arguments;
            }
        }
        /// <summary>
        /// Gets the switches in this result.
        /// </summary>
        public SwitchCollection Switches {
            get {
                if (_switches == null) {
                    lock (this) {
                        if (_switches == null) {
                            _switches = new SwitchCollection();
                        }
                    }
                }
                return _switches;
            }
        }
        #endregion
    }
}
