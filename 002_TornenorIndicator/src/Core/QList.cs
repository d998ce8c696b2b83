using System.Collections.Generic;

namespace Tornenor.Indicator.Core
{
    /// <summary>
    ///     Extended .NET List class - adds some extra features.
    /// </summary>
    public class QList<T> : List<T>
    {
        /// <summary>
        ///     Returns first element in list, or default(T) if list is empty.
        /// </summary>
        /// <value>The first element, or default(T) if empty.</value>
        public T First
        {
            // For a list of double, an empty list reads as 0.0. That cannot be told apart from a
            // real zero value.
            get { return (Count > 0 ? this[0] : default(T)); }
        }

        /// <summary>
        ///     Returns last element of list, or default(T) if list is empty.
        /// </summary>
        /// <value>The last element, or default(T) if empty.</value>
        public T Last
        {
            get
            {
                // With a single element, Last and First return the same item.
                if (Count > 0) return this[Count - 1];
                else return default(T);
            }
        }

        /// <summary>
        ///     Returns index of last element of list, or -1 if list is empty.
        /// </summary>
        /// <value>List index for last element of the list.</value>
        public int LastIndex
        {
            // This is -1 on an empty list, so check Count before using it as an index.
            get { return Count - 1; }
        }

        /// <summary>
        ///     Returns the nth element back from the end of the list.
        ///     If n=0, returns the last element in the list.
        /// </summary>
        public T LookBack(int n)
        {
            // last element of list
            if (n < 0) return Last;
            // nth element back, relative to end of list. e.g. nback(0) = last item
            if (n <= Count - 1) return this[Count - 1 - n];
            // if request is for more elements than we have, return first element.
            return First;
        }
    }
}
