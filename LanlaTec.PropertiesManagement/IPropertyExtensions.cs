/*
 * Builds path strings for a property: an optional context prefix ending in a colon, then the chain
 * of owners from outermost to innermost joined by dots, then the property name. Both public
 * methods reject a null property, write their own prefix, and leave the rest to AppendOwners.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LanlaTec.Common.Collections;

namespace LanlaTec.PropertiesManagement
{
    public static class IPropertyExtensions
    {
        public static string GetFullName(this IProperty prop)
        {
            if (prop == null) throw new ArgumentNullException("prop");

            StringBuilder sb = new StringBuilder();
            if (prop.Context != null)
                sb.AppendFormat("{0}:", prop.Context.Name);

            AppendOwners(prop, sb);

            return sb.ToString();
        }

        private static void AppendOwners(IProperty prop, StringBuilder sb)
        {
            if (prop.Owner != null && prop.Owner != prop.Context)
            {
                var list = new List<IPropertiesOwner>();

                // Walks up by reference until null or the context, so the context never repeats.
                // For example, owner A under B under context C gives list [A, B], reversed to
                // "B.A.", so the result is "C:B.A.Name".
                for (IPropertiesOwner o = prop.Owner; o != null && o != prop.Context; o = o.Owner)
                {
                    list.Add(o);
                }

                list.Reverse();

                sb.Append(list.ToDelimitedString(".", (ctx) => ctx.Name));
                sb.Append(".");
            }
            sb.Append(prop.Name);
        }

        public static string GetFullNameWithAlias(this IProperty prop)
        {
            if (prop == null) throw new ArgumentNullException("prop");

            StringBuilder sb = new StringBuilder();
            if (prop.Context != null)
            {
                // A non-empty alias replaces the context name and gets a leading '!'.
                if (!string.IsNullOrEmpty(prop.Context.Alias))
                    sb.AppendFormat("!{0}:", prop.Context.Alias);
                else
                    sb.AppendFormat("{0}:", prop.Context.Name);
            }

            AppendOwners(prop, sb);

            return sb.ToString();
        }
    }
}
