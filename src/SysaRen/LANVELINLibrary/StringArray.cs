/*
 * Holds a list of StringValue wrappers built from string pieces, usually by splitting one string
 * on a single delimiter character, and exposes them through a bounds-tolerant indexer and a
 * non-generic enumerator. Each constructor creates the list first, and the string-based ones then
 * hand off to SetFromStringCollection, which clears and refills it, so the list must exist before
 * that call. Reads past either end yield a fresh empty StringValue instead of throwing, which lets
 * callers such as the table and object parsers index fixed positions in short rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;


namespace LANVELIN
{
    public class StringArray : IEnumerable
    {
        #region Fields

        protected List<StringValue> internalStringArray;

        #endregion Fields


        #region Constructors

        public StringArray()
        {
            internalStringArray = new List<StringValue>();
        }
        /// <summary>
        /// Items that are not strings, nulls included, are skipped, so Count can be smaller than
        /// the number of items in the source collection.
        /// </summary>
        public StringArray(IEnumerable collection)
        {
            internalStringArray = new List<StringValue>();

            foreach (object o in collection)
            {
                if (o is string)
                    internalStringArray.Add(new StringValue((string)o));
            }
        }
        public StringArray(IEnumerable<string> collection)
        {
            internalStringArray = new List<StringValue>();

            SetFromStringCollection(collection);
        }
        /// <summary>
        /// String.Split keeps empty pieces, so "a,,b" split on ',' gives three entries, the middle
        /// one empty; newString must not be null.
        /// </summary>
        public StringArray(string newString, char delimiter)
        {
            internalStringArray = new List<StringValue>();

            SetFromStringCollection(newString.Split(delimiter));
        }
        /// <summary>
        /// With StringSplitOptions.RemoveEmptyEntries the same "a,,b" gives only two entries.
        /// </summary>
        public StringArray(string newString, char delimiter, StringSplitOptions splitOptions)
        {
            internalStringArray = new List<StringValue>();

            SetFromStringCollection(newString.Split(new char[] { delimiter }, splitOptions));
        }

        #endregion Constructors


        #region Accessors

        /// <summary>
        /// Gives access to the list members by determining whether the index is within
        /// the members of the array or to return a default object otherwise.
        /// </summary>
        /// <param name="index">The index to access the list at.</param>
        public StringValue this[int index]
        {
            get
            {
                // An index that is negative or at least Count returns a new empty StringValue that
                // is not stored, so conversions fall back to their defaults; with Count 3, index 5
                // gives an empty value and ToInt() returns 0.
                return index >= 0 && index < internalStringArray.Count ? internalStringArray[index] : new StringValue();
            }
        }

        /// <summary>
        /// Allows counting the number of items in the list.
        /// </summary>
        public int Count { get { return internalStringArray.Count; } }
        
        /// <summary>
        /// Allows reading the members with a standard for loop.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return new StringArrayEnumerator(internalStringArray);
        }

        #endregion Accessors


        /// <summary>
        /// Replaces rather than appends, because the list is cleared first; a null string in the
        /// collection is wrapped as-is and counts as empty for HasValue.
        /// </summary>
        public void SetFromStringCollection(IEnumerable<string> collection)
        {
            internalStringArray.Clear();

            foreach (var str in collection)
            {
                internalStringArray.Add(new StringValue(str));
            }
        }

        #region Private Enumerator

        /// <summary>
        /// Walks the live list that the StringArray owns, not a copy, so changes made during
        /// enumeration show up directly.
        /// </summary>
        private class StringArrayEnumerator : IEnumerator
        {
            private List<StringValue> innerArray;
            private int position = -1;
            public StringArrayEnumerator(List<StringValue> collection)
            {
                innerArray = collection;
            }

            public bool MoveNext()
            {
                // Advances only while another item remains; at the end the position stays on the
                // last index, so Current keeps returning the last item, while Current before the
                // first MoveNext throws from the List indexer.
                if (position < innerArray.Count - 1)
                {
                    position++;
                    return true;
                }
                return false;
            }


            public void Reset()
            {
                position = -1;
            }

            public object Current
            {
                get { return innerArray[position]; }
            }
        }

        #endregion Private Enumerator
    }
}
