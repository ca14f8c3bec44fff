using System;
using System.Collections;
using System.Collections.Generic;


namespace LANVELIN
{
    /// <summary>
    /// Base for types filled from one delimited record. SetFields gets that record already split
    /// into fields.
    /// </summary>
    public abstract class ParsedObject
    {
        public abstract void SetFields(StringArray values);
    }

    /// <summary>
    /// The new() constraint lets both the parser and the out-of-range indexer create T.
    /// </summary>
    public class ObjectArray<T> : IEnumerable where T : ParsedObject, new()
    {
        #region Fields

        protected List<T> internalObjectList;

        #endregion Fields


        #region Constructors

        public ObjectArray()
        {
            internalObjectList = new List<T>();
        }

        public ObjectArray(string newString, char majorDelimiter, char minorDelimiter)
        {
            // String.Split keeps empty pieces, so "a,b;;c" split on ';' gives three objects, the
            // middle one built from an empty record.
            var majorStrings = newString.Split(majorDelimiter);

            internalObjectList = new List<T>();

            foreach (var str in majorStrings)
            {
                var minorStrings = new StringArray(str, minorDelimiter);

                T newObj = new T();
                newObj.SetFields(minorStrings);
                internalObjectList.Add(newObj);
            }
        }

        /// <summary>
        /// nEnd is inclusive. A negative or too-large nEnd means "through the last item", so with
        /// Count 10, (2, -1) takes items 2 to 9. If nStart is past nEnd the list stays empty.
        /// </summary>
        public ObjectArray(StringArray stringArray, int nStart, int nEnd, char minorDelimiter)
        {
            //This is not recursive because this function could only really use the delimiters as start/end index
            //with strings and adding that into the fields just to make a recursive function seemed dirty
            //with the amount of unnecesssary if checks and stuff. So making it a single function that maybe
            //takes the functions but not exactly.
            if (nStart < 0)
                nStart = 0;
            if (nEnd < 0 || nEnd >= stringArray.Count)
                nEnd = stringArray.Count - 1;
            
            internalObjectList = new List<T>();

            for (int i = nStart; i <= nEnd; i++)
            {
                // The cast uses StringValue's implicit string conversion. An out-of-range index
                // would give an empty record.
                var str = new StringArray((string)stringArray[i], minorDelimiter);
                T newObj = new T();
                newObj.SetFields(str);
                internalObjectList.Add(newObj);
            }
        }

        

        #endregion Constructors

        #region Accessors

        /// <summary>
        /// Gives access to the list members by determining whether the index is within
        /// the members of the array or to return a default object otherwise.
        /// </summary>
        /// <param name="index">The index to access the list at.</param>
        public T this[int index]
        {
            get
            {
                // Out-of-range reads return a new T that is not stored and has not had SetFields
                // called on it.
                return index >= 0 && index < internalObjectList.Count ? internalObjectList[index] : new T();
            }
        }

        /// <summary>
        /// Allows counting the number of items in the list.
        /// </summary>
        public int Count { get { return internalObjectList.Count; } }
        
        /// <summary>
        /// Allows reading the members with a standard for loop.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            // The enumerator reads the live list, not a snapshot.
            return new ObjectArrayEnumerator(internalObjectList);
        }

        #endregion Accessors

        #region Private Enumerator

        /// <summary>
        /// Before the first MoveNext, Current throws ArgumentOutOfRangeException. After the end it
        /// keeps returning the last item, because position stops there.
        /// </summary>
        private class ObjectArrayEnumerator : IEnumerator
        {
            private List<T> innerArray;
            private int position = -1;
            public ObjectArrayEnumerator(List<T> newArray)
            {
                innerArray = newArray;
            }

            public bool MoveNext()
            {
                // Advances only while a next index exists, so position never moves past the last
                // item.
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
