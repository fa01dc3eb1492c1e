using System;

namespace Clap.Core.ObjectModel {
    /// <summary>
    /// Used as argument for events relatives to ClapArgumentParser.
    /// </summary>
    public class ArgumentParserEventArgs : EventArgs{
        private readonly ArgumentInfo _info;

        /// <summary>
        /// The info responsible for the switch or argument event.
        /// </summary>
        public ArgumentInfo Info {
            get { return _info; }
        }
        /// <summary>
        /// The result of the parsed argument or switch.
        /// </summary>
        public ArgumentParseResult Result {
            get;
            private set;
        }

        public ArgumentParserEventArgs(ArgumentInfo info, ArgumentParseResult result) : base() {
            if (info == null) {
                throw new ArgumentNullException("info");
            }
            if (result == null) {
                throw new ArgumentNullException("result");
            }
            _info = info;
            Result = result;
        }
    }
}
