/*
 * A named list type for element overrides, adding nothing to List.
 */
using System.Collections.Generic;

namespace EnvRide.Core.ObjectModel
{
    public class ElementOverrideCollection : List<ElementOverride>
    {
        
    }
}
