/*
 * Formats error message texts that name a property which is null or a zero-length string, for use
 * in tests.
 */
using System;

namespace LanlaTec.PropertiesManagement.Tests.MetaModel
{
    public static class TestsHelper
    {
        public static string GetNullMessage(string propertyName)
        {
            return string.Format("The {0} cannot be null!", propertyName);
        }

        public static string GetEmptyMessage(string propertyName)
        {
            // For "Name" this returns "The Name cannot be an empty (zero-length) String!".
            return string.Format("The {0} cannot be an empty (zero-length) String!", propertyName);
        }
    }
}
