/*
 * Adds helpers over any IEnumerable: a zero-based search for the first item matching a predicate,
 * and a joiner that turns a sequence into text. The three shorter ToDelimitedString overloads
 * forward to the four-argument one. They reuse delimiter as the last-item delimiter when none is
 * given, and pass a null formatter so GetItemString's default rendering applies.
 */
using System;
using System.Collections.Generic;
using System.Text;
using LanlaTec.Common.Exceptions;

namespace LanlaTec.Common.Collections
{
    /// <summary>
    /// Extension methods for collections
    /// </summary>
    public static class CollectionExtensions
    {

        #region Methods

        /// <summary>
        /// Gets the index of the first item matching the predicate, or -1 if no item matches
        /// </summary>
        public static int IndexOf<T>(this IEnumerable<T> list, Predicate<T> predicate)
        {
            if (list == null)
                throw new ArgumentNullException("list");

            if (predicate == null)
                throw new ArgumentNullException("predicate");

            int index = 0;
            // Stays -1 when the loop ends without a match, including for an empty sequence.
            int foundIndex = -1;

            IEnumerator<T> enumerator = list.GetEnumerator();

            while (enumerator.MoveNext())
            {
                if (predicate(enumerator.Current))
                {
                    // Breaking stops enumeration at the first match, so later items never reach
                    // the predicate; for [3, 8, 9] with x > 5 the result is 1.
                    foundIndex = index;
                    break;
                }

                index++;
            }

            return foundIndex;
        }


        public static string ToDelimitedString<T>(this IEnumerable<T> list, string delimiter)
        {
            return ToDelimitedString<T>(list, delimiter, delimiter, null);
        }


        public static string ToDelimitedString<T>(this IEnumerable<T> list, string delimiter, Func<T, string> toString)
        {
            return ToDelimitedString<T>(list, delimiter, delimiter, toString);
        }


        public static string ToDelimitedString<T>(this IEnumerable<T> list, string delimiter, string lastItemDelimiter)
        {
            return ToDelimitedString<T>(list, delimiter, lastItemDelimiter, null);
        }


        /// <summary>
        /// Joins the items of the list to a string, separated by delimiter and with lastItemDelimiter before the last item
        /// </summary>
        public static string ToDelimitedString<T>(this IEnumerable<T> list, string delimiter, string lastItemDelimiter, Func<T, string> toString)
        {
            if (list == null)
                throw new ArgumentNullException("list");

            // Empty delimiters are rejected as well as null ones.
            if (string.IsNullOrEmpty(delimiter))
                throw ExceptionsHelper.GetStringArgumentException("delimiter", delimiter);

            if (string.IsNullOrEmpty(lastItemDelimiter))
                throw ExceptionsHelper.GetStringArgumentException("lastItemDelimiter", lastItemDelimiter);

            IEnumerator<T> enumerator = list.GetEnumerator();

            // An empty sequence yields an empty string without allocating a builder.
            if (!enumerator.MoveNext())
                return string.Empty;

            StringBuilder builder = new StringBuilder();

            // The first item is written with no separator before it; a one-item sequence ends here
            // as just that item.
            T current = enumerator.Current;
            builder.Append(GetItemString<T>(toString, current));

            if (enumerator.MoveNext())
            {
                bool lastItemReached = false;

                // The loop looks one item ahead: after taking current it advances, and whether
                // another item exists picks the separator written before current. For [a, b, c]
                // with ", " and " and ", b gets ", " and c gets " and ", giving "a, b and c".
                while (!lastItemReached)
                {
                    current = enumerator.Current;

                    if (enumerator.MoveNext())
                    {
                        builder.Append(delimiter);
                    }
                    else
                    {
                        lastItemReached = true;
                        builder.Append(lastItemDelimiter);
                    }

                    builder.Append(GetItemString<T>(toString, current));
                }
            }

            return builder.ToString();
        }


        private static string GetItemString<T>(Func<T, string> toString, T item)
        {
            // A supplied formatter is used even for null items; without one, null becomes an empty
            // string.
            if (toString != null)
                return toString(item);

            if (item == null)
                return string.Empty;

            return item.ToString();
        }

        #endregion

    }
}
