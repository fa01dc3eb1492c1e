using System.Collections.Generic;
using System.Linq;
namespace Clap.Core.ObjectModel {
    public class SwitchCollection : List<Switch> {
        #region Constructors
        public SwitchCollection() { 
            
        }
        public SwitchCollection(int capacity)
            : base(capacity) { }
        public SwitchCollection(IEnumerable<Switch> collection)
            : base(collection) { }
        #endregion

        #region Methods
        /// <summary>
        /// Verifies if a given switch info was supplied.
        /// </summary>
        /// <param name="swtInfo"></param>
        /// <returns></returns>
        public bool WasSwitchSupplied(SwitchInfo swtInfo) {
            return GetSuppliedSwitches(swtInfo) != null;
        }
        /// <summary>
        /// Gets all switches with the given switch info.
        /// </summary>
        /// <param name="swtInfo"></param>
        /// <returns></returns>
        public SwitchCollection GetSuppliedSwitches(SwitchInfo swtInfo) {
            IEnumerable<Switch> supplied = from Switch swt in this
                                               where swt.Info == swtInfo
                                               select swt;
            if (supplied == null || supplied.Count() <= 0) {
                return null;
            }
            return new SwitchCollection(supplied);
        }
        #endregion
    }
}
