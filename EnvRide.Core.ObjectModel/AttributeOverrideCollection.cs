/*
 * A named list type for attribute overrides, adding nothing to List.
 */
using System.Collections.Generic;

namespace EnvRide.Core.ObjectModel
{
    public class AttributeOverrideCollection : List<AttributeOverride>
    {

    }
}
