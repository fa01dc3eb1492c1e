/*
 * A typed list of ArgumentInfo items whose constructors only pass an initial capacity or a source
 * sequence through to List.
 */
using System.Collections.Generic;

namespace Clap.Core.ObjectModel {
    public class ArgumentInfoCollection : List<ArgumentInfo> {
        #region Constructors
        public ArgumentInfoCollection() { }
        public ArgumentInfoCollection(int capacity)
            : base(capacity) { }
        public ArgumentInfoCollection(IEnumerable<ArgumentInfo> collection)
            : base(collection) { }
        #endregion
    }
}
