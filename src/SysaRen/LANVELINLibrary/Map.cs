using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


namespace LANVELIN
{
    /// <summary>
    /// This class is a Dictionary with some extra access methods, default return values
    /// for non-existing keys, and overwriting values when adding items to the list.
    /// 
    /// Allows case sensitive and case insensitive dictioanries via the constructor.
    /// 
    /// Unlike C# Dictionaries this keeps track of the insertion order of the keys.
    /// </summary>
    public class Map<TValue> : IDictionary<string, TValue>
    {
        // Case sensitive switch
        public bool CaseSensitive { get; private set; }
        
        /// <summary>
        /// Holds the values. Its key set must always match _order exactly.
        /// </summary>
        protected Dictionary<string, TValue> _map;
        /// <summary>
        /// Keys in insertion order, oldest first, each key once. Every method that adds or removes
        /// a key updates both collections.
        /// </summary>
        protected List<string> _order;
        public int Count { get { return _map.Count; } }
        /// <summary>
        /// This returns the dictionary itself. Adding or removing keys through it is not reflected
        /// in _order, so Keys, Values and the sorted key views would disagree with it.
        /// </summary>
        public Dictionary<string, TValue> Internal { get { return _map; } }

        #region Default Factory

        // A function to use instead of expressions like new T() for java-like anonymous types
        // this way the list items could be nested lists or it could return a known default object
        // instead of a null value (the default value when a new type is invoked)
        protected System.Func<TValue> _defaultFactory = () => { return default(TValue); };

        #endregion Default Factory

        #region Constructors

        /// <summary>
        /// Constructs a dictionary object that stores the value at a given key. This is done via the [] accessor operator.
        /// Additionally the insertion order of the keys is retained using this data type. 
        /// 
        /// The default value for this dictionary is case sensitive.
        /// </summary>
        /// <param name="caseSensitive">The string keys will be case sensitive.</param>
        /// <param name="defaultFactory">An anonymous function to specify the return value when the desired key does not exist.</param>
        public Map(bool caseSensitive = true, System.Func<TValue> defaultFactory = null)
        {
            CaseSensitive = caseSensitive;

            // The case-insensitive map uses an ordinal comparison, so key matching does not depend
            // on the current culture.
            if (caseSensitive)
                _map = new Dictionary<string, TValue>();
            else
                _map = new Dictionary<string, TValue>(StringComparer.OrdinalIgnoreCase);

            _order = new List<string>();

            if (defaultFactory != null)
                _defaultFactory = defaultFactory;
        }

        /// <summary>
        /// Constructs a dictionary object that stores the value at a given key. This is done via the [] accessor operator.
        /// Additionally the insertion order of the keys is retained using this data type. 
        /// 
        /// The default value for this dictionary is case sensitive.
        /// </summary>
        /// <param name="capacity">The number of element spaces for the dictionary to initialize with. Can be zero to reserve no space if not known.</param>
        /// <param name="caseSensitive">The string keys will be case sensitive.</param>
        /// <param name="defaultFactory">An anonymous function to specify the return value when the desired key does not exist.</param>
        public Map(int capacity, bool caseSensitive = true, System.Func<TValue> defaultFactory = null)
        {
            CaseSensitive = caseSensitive;

            // Capacity only presizes the dictionary. A negative capacity throws
            // ArgumentOutOfRangeException.
            if (caseSensitive)
                _map = new Dictionary<string, TValue>(capacity);
            else
                _map = new Dictionary<string, TValue>(capacity, StringComparer.OrdinalIgnoreCase);

            // The order list is not presized.
            _order = new List<string>();

            if (defaultFactory != null)
                _defaultFactory = defaultFactory;
        }

        #endregion Constructors

        /// <summary>
        /// Gets/Sets the item at a particular key. If the key does not exist it will return a default object.
        /// Unlike older .NET versions this value type can include nested lists, ie List<List<int>>.
        /// </summary>
        public TValue this[string key]
        {
            // Get the item at a particular key. Will return a default value if the key does not exist.
            get { return Get(key); }

            // Set the item at a particular key. Will create or overwrite the item. Overwritten items will force an ordering change to the end of the list.
            set { Add(key, value); }
        }

        #region Key/Value Enumerables

        /// <summary>
        /// Gets a collection of the keys in the map.
        /// </summary>
        public ICollection<string> Keys { get { return _order; } }

        /// <summary>
        /// Gets a collection of the values in the map.
        /// </summary>
        public ICollection<TValue> Values
        {
            get
            {
                // A new list is built on every call, so editing it never changes the map.
                List<TValue> values = new List<TValue>();

                foreach (var key in _order)
                {
                    // Relies on every key in _order also being in _map. A missing one would throw
                    // KeyNotFoundException here.
                    values.Add(_map[key]);
                }

                return (ICollection<TValue>)values;
            }
        }

        #endregion Key/Value Enumerables

        /// <summary>
        /// Adds an item to the dictionary at a particular key. If the key does not exist a new entry will be made but if it already
        /// exists the entry will be updated and the item will be reinserted into the back of the list.
        /// </summary>
        public void Add(string key, TValue value)
        {
            // A null key is ignored silently, where Dictionary.Add would throw.
            if (key != null)
            {
                if(_map.ContainsKey(key))
                {
                    // An existing key moves to the end of the order. With keys a, b, c, setting a
                    // gives b, c, a.
                    _map.Remove(key);
                    // Matches with the map's own comparer, so in a case-insensitive map setting
                    // "KEY" also drops a stored "Key". The spelling of the new key then replaces
                    // the old one in both collections.
                    _order.RemoveAll(k => _map.Comparer.Equals(k, key));
                }

                // Cannot throw on a duplicate key, because any existing entry was removed above.
                _map.Add(key, value);
                _order.Add(key);
            }
        }

        /// <summary>
        /// Determines if the map contains a specified key.
        /// </summary>
        public bool ContainsKey(string key)
        {
            // Unlike Add and Remove, a null key goes straight to the dictionary, which throws
            // ArgumentNullException.
            return (_map.ContainsKey(key));
        }

        /// <summary>
        /// Removes an item from the map at a particular key and updates the insertion order.
        /// </summary>
        /// <param name="key">The key to remove from the map.</param>
        /// <returns>Returns whether the item existed in the list (and therefore it was removed).</returns>
        public bool Remove(string key)
        {
            if (key != null)
            {
                // Both collections are updated whether or not the key existed. RemoveAll on an
                // absent key changes nothing.
                _order.RemoveAll(k => _map.Comparer.Equals(k, key));
                return _map.Remove(key);
            }

            return false;
        }

        /// <summary>
        /// Attempts to get a value at a specified key.
        /// </summary>
        /// <param name="key">The key of the item to attempt to load.</param>
        /// <param name="value">The value of the item at the specified key or a default object if the key doesn't exist.</param>
        public bool TryGetValue(string key, out TValue value)
        {
            // TryGetValue always assigns the out value. On a miss it is replaced just below.
            if (key != null && _map.TryGetValue(key, out value))
                return true;

            // The factory result is handed back but not stored, so the key stays missing and Count
            // does not change.
            value = _defaultFactory();
            return false;
        }

        /// <summary>
        /// Attempts to get a value at a specified key.
        /// </summary>
        /// <param name="key">The key of the item to attempt to load.</param>
        /// <returns>The value of the item at the specified key or a default object if the key doesn't exist.</returns>
        public TValue Get(string key)
        {
            TValue value;
            // The found flag is dropped, so a missing key and a stored value equal to the factory
            // result look the same.
            TryGetValue(key, out value);
            return value;
        }

        /// <summary>
        /// Clears the dictionary of all elements and the insertion order list.
        /// </summary>
        public void Clear()
        {
            _map.Clear();
            _order.Clear();
        }

        /// <summary>
        /// Determines if the dictionary is empty.
        /// </summary>
        public bool IsEmpty { get { return (_map.Count == 0); } }

        /// <summary>
        /// Gets the keys in ascending alphabetical order.
        /// </summary>
        public IEnumerable<string> KeysAscending
        {
            // A new set is built on every call. It sorts with the default culture-aware string
            // comparer, not the map's comparer.
            get { return new SortedSet<string>(_order); }
        }

        /// <summary>
        /// Gets the keys in descending alphabetical order.
        /// </summary>
        public IEnumerable<string> KeysDescending
        {
            // Same set as KeysAscending, enumerated in descending order.
            get { return new SortedSet<string>(_order).Reverse(); }
        }
        
        /// <summary>
        /// Returns whether or not the dictionary is read only
        /// </summary>
        public bool IsReadOnly { get { return false; } }

        #region ICollection Implementations

        /// <summary>
        /// Adds a key value pair to the dictionary
        /// </summary>
        public void Add(KeyValuePair<string, TValue> item)
        {
            Add(item.Key, item.Value);
        }

        /// <summary>
        /// Determines if the key of the key value pair exists in the dictionary
        /// </summary>
        public bool Contains(KeyValuePair<string, TValue> item)
        {
            // Only the key is compared. A pair whose value differs from the stored one still
            // counts as contained.
            return ContainsKey(item.Key);
        }

        /// <summary>
        /// Removes the key value pair from the dictioanry
        /// </summary>
        public bool Remove(KeyValuePair<string, TValue> item)
        {
            TValue value;
            // Short-circuits in order: the key must exist and the stored value must equal the
            // pair's value before Remove runs. A mismatch leaves the map untouched.
            return TryGetValue(item.Key, out value) && EqualityComparer<TValue>.Default.Equals(value, item.Value) && Remove(item.Key);
        }

        /// <summary>
        /// Copies the key value pairs of this dictionary into an array starting at a specified index
        /// </summary>
        /// The resulting ordering will be the internal dictionary {key, value} pair ordering.
        public void CopyTo(KeyValuePair<string, TValue>[] array, int arrayIndex)
        {
            // The target needs room for arrayIndex + Count entries. The entries come in dictionary
            // order, not insertion order.
            int i = arrayIndex;

            foreach (var keyValuePair in _map)
            {
                array[i++] = keyValuePair;
            }
        }

        /// <summary>
        /// Gets an enumerable of the key value pairs in this dictionary. The ordering will be the
        /// internal dictionary ordering. See Keys, KeysAscending, KeysDescending for getting the key
        /// values in a defined order.
        /// </summary>
        public IEnumerator<KeyValuePair<string, TValue>> GetEnumerator()
        {
            // Enumerates the dictionary, not _order, so insertion order is not guaranteed here.
            return _map.GetEnumerator();
        }

        #endregion ICollection Implementations

        /// <summary>
        /// Gets the enumerator object.
        /// </summary>
        /// <returns>Returns the enumerator.</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return _map.GetEnumerator();
        }
    }
}
