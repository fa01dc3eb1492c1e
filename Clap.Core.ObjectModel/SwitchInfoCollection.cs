/*
 * A typed list of SwitchInfo items whose only constructor is the parameterless one.
 */
using System.Collections.Generic;

namespace Clap.Core.ObjectModel {
    public class SwitchInfoCollection : List<SwitchInfo> {

        #region Constructors
        public SwitchInfoCollection() { 
            
        }
        #endregion

    }
}
