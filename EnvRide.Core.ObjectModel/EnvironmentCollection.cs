/*
 * A list of environments that can also be looked up by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace EnvRide.Core.ObjectModel
{
    [Serializable]
    public class EnvironmentCollection : List<Environment>
    {
        public Environment this[string envName]
        {
            get 
            {
                if (string.IsNullOrEmpty(envName))
                    throw new ArgumentNullException("envName");

                // Matching is exact and case-sensitive. No match gives null, and more than one
                // match throws.
                return this.SingleOrDefault(inEnv => inEnv.Name.Equals(envName));
            }
        }
    }


    
}
