using System.Collections.Generic;
using System.Linq;


namespace LANVELIN
{
    /// <summary>
    /// This class is similar to the javascript array type and allows dynamic resizing,
    /// default values on empty member requests, and overwriting behavior for .Set()
    /// where the item is replaced if one already exists at the index.
    /// </summary>
    public class Array<T> : IList<T>
    {
        /// <summary>
        /// Backing list for every read and write. Padding in Set and Insert is what keeps it dense,
        /// with no gaps.
        /// </summary>
        protected List<T> _array;

        /// <summary>
        /// This returns the backing list itself, not a copy, so changes made through it show up
        /// here directly and skip the padding done by Set and Insert.
        /// </summary>
        public List<T> Internal { get { return _array; } }

        #region Default Factory

        // A function to use instead of expressions like new T() for java-like anonymous types
        // this way the list items could be nested lists or it could return a known default object
        // instead of a null value (the default value when a new type is invoked)
        protected System.Func<T> _defaultFactory = () => { return default(T); };

        #endregion Default Factory

        #region Constructors

        /// <summary>
        /// Creates a new Array object. A default factory function can be optionally passed to
        /// enable default items instead of using the (T) as the default item for accesses beyond the list.
        /// </summary>
        /// <param name="defaultFactory">A function to create a new object. Will default to (T).</param>
        public Array(System.Func<T> defaultFactory = null)
        {
            _array = new List<T>();
            
            // A null factory keeps the default(T) factory, so reads past the end yield default(T).
            if (defaultFactory != null)
                _defaultFactory = defaultFactory;
        }

        /// <summary>
        /// Creates a new Array object. A default factory function can be optionally passed to
        /// enable default items instead of using the (T) as the default item for accesses beyond the list.
        /// </summary>
        /// <param name="defaultFactory">A function to create a new object. Will default to (T).</param>
        public Array(IEnumerable<T> collection, System.Func<T> defaultFactory = null)
        {
            // The items are copied into a new list, so later changes to the source collection do
            // not show here. A null collection throws ArgumentNullException.
            _array = new List<T>(collection);

            if (defaultFactory != null)
                _defaultFactory = defaultFactory;
        }

        #endregion Constructors

        /// <summary>
        /// Get the value at a particular index. Returns a default value if the index is out of bounds.
        /// </summary>
        /// <param name="index">The index of the item</param>
        /// <returns>Returns the value, or the result of the default factory if the index is out of bounds.</returns>
        public T Get(int index)
        {
            // If the index is within bounds return the item, otherwise return the result of the default factory.
            // The default factory can be set externally to return things like default types, null, or nested container types.
            if (index >= 0 && index < _array.Count)
            {
                return _array[index];
            }

            // The factory result is returned but not stored, so reading past the end never grows
            // the array. A factory that builds new objects hands out a fresh one on every such
            // read.
            return _defaultFactory();
        }

        /// <summary>
        /// Returns (true) if there is no item in the array, returns (false) if there is at least one item in the array.
        /// </summary>
        public bool IsEmpty { get { return (_array.Count == 0); } }

        /// <summary>
        /// Removes the first element of the array if it exists.
        /// </summary>
        public void RemoveFirst()
        {
            // On an empty array this does nothing instead of throwing.
            if (!IsEmpty)
                _array.RemoveAt(0);
        }

        /// <summary>
        /// Removes the last element of the array if it exists.
        /// </summary>
        public void RemoveLast()
        {
            // This goes through the bounds-checked RemoveAt, so it can never throw.
            if (!IsEmpty)
                RemoveAt(_array.Count - 1);
        }

        /// <summary>
        /// Sets the value at a particular index and overwrites existing values if one exists.
        /// As opposed to the standard [] operator this will allow an index out of bounds, 
        /// meaning the size of the array increases up to the requested index.
        /// The array will fill with default values to fill the empty space.
        /// </summary>
        /// <param name="index">Index of the item to set</param>
        /// <param name="item">The item to set at a particular index</param>
        public void Set(int index, T item)
        {
            // Index must be at least 0
            if (index >= 0)
            {
                // While the size of the array is less than the specified index fill empty data to get to the requested index. Allows for nested arrays of <T>.
                while (index > Count)
                    _array.Add(_defaultFactory());

                // If the index is equal to the count (where you can add a unique item), add the new item at the index.
                if (index == Count)
                {
                    // Reached both directly and after padding. With Count 3, Set(5, x) first adds
                    // factory items at 3 and 4, then appends x here as index 5. A negative index
                    // does nothing at all.
                    _array.Add(item);
                }
                // Otherwise there is already data at this point
                else
                {
                    // Overwrite the value at the index with the new item.
                    _array[index] = item;
                }
            }
        }

        /// <summary>
        /// Gets the first item. If the array is empty then it will return a default value instead.
        /// </summary>
        public T First { get { return Get(0); } }

        /// <summary>
        /// Gets the last item. If the array is empty then it will return a default value instead.
        /// </summary>
        public T Last { get { return Get(Count - 1); } }

        /// <summary>
        /// Access memebrs of the list by using [] as an alternative to Set and Get.
        /// Unlike older .NET versions this value type can include nested lists, ie List<List<int>>.
        /// </summary>
        /// <param name="index">The index of the item</param>
        /// <returns>Returns the value or a default value if the index is out of bounds.</returns>
        public T this[int index] { get { return Get(index); } set { Set(index, value); } }
        /// <summary>
        /// Counts only stored items; factory values returned by Get are not counted.
        /// </summary>
        public int Count { get { return _array.Count; } }
        public bool IsReadOnly { get { return false; } }

        #region Assignment and Removal

        /// <summary>
        /// Adds a new item to the end of the array.
        /// </summary>
        public void Add(T item)
        {
            _array.Add(item);
        }

        /// <summary>
        /// Clears the array of all items and resets the array size.
        /// </summary>
        public void Clear()
        {
            _array.Clear();
        }

        /// <summary>
        /// Determines if the item exists in the array.
        /// </summary>
        public bool Contains(T item)
        {
            return _array.Contains(item);
        }

        /// <summary>
        /// Copies the data from this array into another array at a particular starting index.
        /// For example given the current array [0, 1, 2] and calling CopyTo([3, 4, 5, 6], 1) it would
        /// set the supplied array's data to be [3, 0, 1, 2].
        /// </summary>
        /// <param name="array">The array to copy the items to.</param>
        /// <param name="arrayIndex">the index of the supplied array to start copying the data to.</param>
        public void CopyTo(T[] array, int arrayIndex)
        {
            // Loop through this array and place data into the new one.
            for (var i = 0; i < _array.Count; i++)
            {
                // The target must hold at least arrayIndex + Count slots. Otherwise the array
                // write throws IndexOutOfRangeException partway through, after some items were
                // already copied.
                array[arrayIndex + i] = _array[i];
            }
        }

        /// <summary>
        /// Gets an enumerable of the array items.
        /// </summary>
        /// <returns>Returns an enumerable of the array items.</returns>
        public IEnumerator<T> GetEnumerator()
        {
            // Enumerates the backing list directly, so changing the array during a foreach throws
            // InvalidOperationException.
            return _array.GetEnumerator();
        }

        /// <summary>
        /// Gets the index of an item
        /// </summary>
        /// <param name="item">The item to look for index of</param>
        /// <returns>Returns the index of the item or -1 if it doesn't exist</returns>
        public int IndexOf(T item)
        {
            return _array.IndexOf(item);
        }

        /// <summary>
        /// Inserts an item at an index of the array. Unlike the standard [] operator this
        /// can insert out of bounds data. For example given a list with count 5,
        /// inserting item 11 at index 7 would cause index 5 and 6 to be set to default value items,
        /// and index 7 would contain item 11.
        /// </summary>
        /// <param name="index">The index to insert the item at.</param>
        /// <param name="item">The item to insert.</param>
        public void Insert(int index, T item)
        {
            // Index must be at least 0
            if (index >= 0)
            {
                // While the size of the array is less than the specified index fill empty data to get to the requested index.
                while (index > Count)
                    _array.Add(_defaultFactory());

                // If the index is equal to the count then add the item at the end
                if (index == Count)
                {
                    // With Count 5, Insert(7, 11) adds factory items at 5 and 6, then appends 11
                    // here as index 7. A negative index does nothing.
                    _array.Add(item);
                }
                else
                {
                    // For an in-range index the item at that index and every later item shift up
                    // by one.
                    _array.Insert(index, item);
                }
            }
        }

        // Remove the first instance of an item from the array.
        public bool Remove(T item)
        {
            // Matching uses the default equality for T. Only the first match is removed.
            return _array.Remove(item);
        }

        /// <summary>
        /// Remove an item from the array at a particular index.
        /// </summary>
        /// <param name="index">Index of the item to remove</param>
        public void RemoveAt(int index)
        {
            // Negative or out-of-range indexes are ignored silently, whereas List.RemoveAt would
            // throw.
            if(index >= 0 && index < _array.Count)
                _array.RemoveAt(index);
        }

        /// <summary>
        /// Remove a set of items from the array starting at the first index.
        /// </summary>
        /// <param name="index">Index to start removing items at.</param>
        /// <param name="count">Number of times to remove at the item index position.</param>
        public void RemoveAt(int index, int count)
        {
            // Removing at the same index again and again takes out consecutive items, because
            // later items shift down each time. [a,b,c,d] with RemoveAt(1, 2) leaves [a,d]. Once
            // the index passes the end, the remaining passes do nothing. A count of zero or less
            // removes nothing.
            for (int i = 0; i < count; i++)
                RemoveAt(index);
        }

        #endregion Assignment and Removal

        /// <summary>
        /// Gets the enumerator object.
        /// </summary>
        /// <returns>Returns the enumerator.</returns>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _array.GetEnumerator();
        }
    }
}
