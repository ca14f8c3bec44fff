using System;
using System.Collections;
using System.Collections.Generic;


namespace LANVELIN
{
    /// <summary>
    /// Grid of fields. Each inner StringArray is a row, or a column when arrayFormat is set.
    /// maxValues is the length of the longest inner array.
    /// </summary>
    public class StringTable : IEnumerable
    {
        #region Fields

        // Onther little hack to make this not recursive in the back end. Similar to the old way
        // which allowed more configuration
        protected bool arrayFormat;

        // This could probably make this extend an array type of 
        // StringArray instead of List<StringArray>, but I'll probably handle
        // it this way until the need arises.
        protected List<StringArray> internalStringTable;

        // We know the flat array type is always equal or greater than the rows,
        // so store the max columns in each row here.
        protected int maxValues;

        #endregion Fields


        #region Constructors

        /// <summary>
        /// Leaves arrayFormat false and maxValues 0, so both counts are zero.
        /// </summary>
        public StringTable()
        {
            internalStringTable = new List<StringArray>();
        }

        public StringTable(string newString, char majorDelimiter, char minorDelimiter, bool arrayFormat)
        {
            //This is not recursive because this function could only really use the delimiters as start/end index
            //with strings and adding that into the fields just to make a recursive function seemed dirty
            //with the amount of unnecesssary if checks and stuff. So making it a single function that maybe
            //takes the functions but not exactly.
            this.arrayFormat = arrayFormat;

            // Empty pieces are kept, so adjacent major delimiters add an inner array holding one
            // empty field.
            var majorSplit = newString.Split(majorDelimiter);

            maxValues = 0;
            internalStringTable = new List<StringArray>();

            foreach (var str in majorSplit)
            {
                var innerArray = new StringArray(str, minorDelimiter);
                // "a,b;c,d,e" with ';' and ',' gives maxValues 3, which is the longer of the two
                // inner arrays.
                maxValues = Math.Max(maxValues, innerArray.Count);
                internalStringTable.Add(innerArray);
            }
        }
        public StringTable(StringArray stringArray, int nStart, int nEnd, char minorDelimiter, bool arrayFormat)
        {
            this.arrayFormat = arrayFormat;

            //This is not recursive because this function could only really use the delimiters as start/end index
            //with strings and adding that into the fields just to make a recursive function seemed dirty
            //with the amount of unnecesssary if checks and stuff. So making it a single function that maybe
            //takes the functions but not exactly.
            if (nStart < 0)
                nStart = 0;
            // nEnd is inclusive, and a negative or too-large value means "through the last item",
            // as in ObjectArray.
            if (nEnd < 0 || nEnd >= stringArray.Count)
                nEnd = stringArray.Count - 1;

            maxValues = 0;
            internalStringTable = new List<StringArray>();

            for (int i = nStart; i <= nEnd; i++)
            {
                var innerArray = new StringArray((string)stringArray[i], minorDelimiter);
                maxValues = Math.Max(maxValues, innerArray.Count);
                internalStringTable.Add(innerArray);
            }
        }
        #endregion Constructors

        #region Accessors

        public StringValue this[int col, int row]
        {
            get
            {
                // In array format col picks the inner array and row picks the field within it.
                // Short inner arrays give an empty StringValue.
                if (arrayFormat)
                {
                    return col >= 0 && col < internalStringTable.Count ? internalStringTable[col][row] : new StringValue();
                }
                else
                {
                    // In row format the roles swap: row picks the inner array and col picks the
                    // field.
                    return row >= 0 && row < internalStringTable.Count ? internalStringTable[row][col] : new StringValue();
                }
            }
        }
        public int RowCount
        {
            // With ragged input, indexes below this count can still land past the end of a shorter
            // inner array and return an empty value.
            get { return arrayFormat ? maxValues : internalStringTable.Count; }
        }
        public int ColumnCount
        {
            get { return arrayFormat ? internalStringTable.Count : maxValues; }
        }

        public IEnumerator GetEnumerator()
        {
            return new StringTableEnumerator(internalStringTable);
        }

        #endregion Accessors

        #region Private Enumerator

        /// <summary>
        /// Yields one StringArray per inner array in stored order, whatever arrayFormat is set to.
        /// </summary>
        private class StringTableEnumerator : IEnumerator
        {
            private List<StringArray> innerArray;
            private int position = -1;
            public StringTableEnumerator(List<StringArray> newArray)
            {
                innerArray = newArray;
            }

            public bool MoveNext()
            {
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
