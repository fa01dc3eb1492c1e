using System;
using System.Collections.Generic;
using System.Linq;

namespace Clap.Core.ObjectModel {
    public class ArgumentCollection : List<Argument> {
        #region Constructors
        public ArgumentCollection() { }
        public ArgumentCollection(int capacity)
            : base(capacity) { }
        public ArgumentCollection(IEnumerable<Argument> collection)
            : base(collection) { }
        #endregion

        #region Methods
        /// <summary>
        /// Verifies if a given argument info was supplied.
        /// </summary>
        /// <param name="argInfo"></param>
        /// <returns></returns>
        public bool WasArgumentSupplied(ArgumentInfo argInfo) {
            return GetSuppliedArguments(argInfo) != null;
        }
        /// <summary>
        /// Gets all arguments with the given argument info.
        /// </summary>
        /// <param name="argInfo"></param>
        /// <returns></returns>
        public ArgumentCollection GetSuppliedArguments(ArgumentInfo argInfo) {
            IEnumerable<Argument> supplied = from Argument swt in this
                                               where swt.Info == argInfo
                                               select swt;
            if (supplied == null || supplied.Count() <= 0) {
                return null;
            }
            return new ArgumentCollection(supplied);
        }
        #endregion
    }
}
