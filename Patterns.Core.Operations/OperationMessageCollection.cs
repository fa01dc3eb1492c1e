/*
 * A List<T> of one message type that also serves as a list of IOperationMessage through explicit
 * interface members. Each of those members forwards to the List<T> base. Incoming
 * IOperationMessage values are cast down to T, so passing a message of another type throws instead
 * of being stored or matched. Interface enumeration goes through the nested enumerator, which
 * yields the typed items as IOperationMessage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Patterns.Core.Operations
{
    /// <summary>
    /// Collection type or implementations of IOperationMessage. 
    /// </summary>
    public class OperationMessageCollection<T> : System.Collections.Generic.List<T>, IOperationMessageCollection where T : IOperationMessage
    {
        int System.Collections.Generic.IList<IOperationMessage>.IndexOf(IOperationMessage item)
        {
            // An item of another message type fails on this cast rather than returning -1.
            return base.IndexOf((T)item);
        }

        void System.Collections.Generic.IList<IOperationMessage>.Insert(int index, IOperationMessage item)
        {
            base.Insert(index, (T)item);
        }

        IOperationMessage System.Collections.Generic.IList<IOperationMessage>.this[int index]
        {
            get
            {
                // No cast is needed on the way out because T is an IOperationMessage.
                return base[index];
            }
            set
            {
                base[index] = (T)value;
            }
        }

        void System.Collections.Generic.ICollection<IOperationMessage>.Add(IOperationMessage item)
        {
            base.Add((T)item);
        }

        bool System.Collections.Generic.ICollection<IOperationMessage>.Contains(IOperationMessage item)
        {
            // A foreign message type throws here instead of giving false.
            return base.Contains((T)item);
        }

        void System.Collections.Generic.ICollection<IOperationMessage>.CopyTo(IOperationMessage[] array, int arrayIndex)
        {
            // The temporary array matches the destination's length so offsets line up. Example:
            // length 10, arrayIndex 3, Count 4 fills typedArray[3..6], then those four go to
            // array[3..6].
            T[] typedArray = new T[array.Length];
            base.CopyTo(typedArray, arrayIndex);
            Array.Copy(typedArray, arrayIndex, array, arrayIndex, Count);
        }

        bool System.Collections.Generic.ICollection<IOperationMessage>.IsReadOnly
        {
            get
            {
                return false;
            }
        }

        bool System.Collections.Generic.ICollection<IOperationMessage>.Remove(IOperationMessage item)
        {
            return base.Remove((T)item);
        }

        System.Collections.Generic.IEnumerator<IOperationMessage> System.Collections.Generic.IEnumerable<IOperationMessage>.GetEnumerator()
        {
            // GetEnumerator resolves to the List<T> enumerator, which is wrapped so interface
            // callers see IOperationMessage items.
            return new EnumeratorInterfaceImplementation(GetEnumerator());
        }

        /// <summary>
        /// Enumerator class to handle typed cast requirements.
        /// </summary>
        public class EnumeratorInterfaceImplementation : System.Collections.Generic.IEnumerator<IOperationMessage>
        {
            /// <summary>
            /// Every enumerator member forwards to this.
            /// </summary>
            private System.Collections.Generic.IEnumerator<T> _realEnumerator;

            /// <summary>
            /// Create an instance of this class.
            /// </summary>
            public EnumeratorInterfaceImplementation(System.Collections.Generic.IEnumerator<T> realEnumerator)
            {
                // Checked here so the forwarding members never dereference null.
                if (realEnumerator == null)
                {
                    throw new ArgumentNullException("realEnumerator");
                }
                _realEnumerator = realEnumerator;
            }

            /// <summary>
            /// Interface Implementation
            /// </summary>
            public IOperationMessage Current
            {
                get { return _realEnumerator.Current; }
            }

            /// <summary>
            /// Dispose the vie realeEnumerator
            /// </summary>
            public void Dispose()
            {
                _realEnumerator.Dispose();
            }

            /// <summary>
            /// Interface implementation.
            /// </summary>
            object System.Collections.IEnumerator.Current
            {
                // Returns the same item as the typed Current, boxed as object.
                get { return _realEnumerator.Current; }
            }

            public bool MoveNext()
            {
                return _realEnumerator.MoveNext();
            }

            public void Reset()
            {
                _realEnumerator.Reset();
            }
        }
    }
}
