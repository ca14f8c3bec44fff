/*
 * Represents one JSON value as a mutable tree node, where Type decides which private payload field
 * is meaningful, and writes trees back out as JSON text. Scalar nodes come from the New*
 * factories. Arrays and objects are filled through the Add* and Set* builders, which set each
 * child's Parent so Return can walk back up a fluent chain. Lookups by index, key or delimited
 * path do not throw when the node is the wrong kind; they hand back the shared Null node or a
 * caller-supplied default. ToJson writes compact text through AddToJson or indented text through
 * AddToPrettyJson, and NewValue and NewAutoValue build typed nodes from raw strings.
 */
using System;
using LANVELIN;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace LANVELIN.Json
{
    /// <summary>
    /// Enumerating a node yields array elements or object values; scalar and null nodes enumerate
    /// as empty.
    /// </summary>
    public class Node : IEnumerable<Node>
    {
        public Node()
        {
        }

        /// <summary>
        /// Type is assigned only by the factories and CopyOf. A node from the parameterless
        /// constructor keeps the enum's default value, and that is what NewNull returns.
        /// </summary>
        public NodeType Type { get; private set; }
        /// <summary>
        /// Only the payload field matching Type is read. _array and _map stay null unless the node
        /// was built as, or copied from, an array or object.
        /// </summary>
        private bool _bool;
        private decimal _num = 0.0M;
        private string _string;
        private Array<Node> _array;
        private Map<Node> _map;

        /// <summary>
        /// Set by Add and both Set overloads when a node is attached, and cleared only by
        /// DetachFromParent. Return uses it to climb back out of a fluent chain.
        /// </summary>
        public Node Parent { get; private set; }
        /// <summary>
        /// One shared instance is returned by the indexers, Get, GetChild and Return on a type
        /// mismatch or a missing parent, so anything written into it is seen by every later such
        /// lookup.
        /// </summary>
        public static Node Null { get; } = new Node();

        /// <summary>
        /// Reading a value of the wrong kind gives a neutral value (false, 0 or an empty string)
        /// rather than throwing, and the implicit conversions follow the same rule.
        /// </summary>
        public bool BoolValue => Type == NodeType.BooleanNode ? _bool : false;
        public static implicit operator bool(Node n) => n.BoolValue;

        public decimal NumberValue => Type == NodeType.NumberNode ? _num : 0.0M;
        public static implicit operator decimal(Node n) => n.NumberValue;

        public string StringValue => Type == NodeType.StringNode ? _string : "";
        public static implicit operator string(Node n) => n.StringValue;
        
        /// <summary>
        /// The indexers return the shared Null for a node of the other kind; for the right kind,
        /// the lookup is left to the underlying collection.
        /// </summary>
        public Node this[int index] => Type == NodeType.ArrayNode ? _array[index] : Null;
        public Node this[string key] => Type == NodeType.ObjectNode ? _map[key] : Null;

        public override string ToString() => ToJson();

        /// <summary>
        /// Pretty output uses CRLF line breaks and indents each nesting level by tabSize spaces.
        /// Without the Pretty flag, everything is written on one line with no spaces.
        /// </summary>
        public string ToJson(JsonOptions options = JsonOptions.None, int tabSize = 4)
        {
            var builder = new StringBuilder();

            if ((options & JsonOptions.Pretty) != 0)
                AddToPrettyJson(builder, options, tabSize);
            else
                AddToJson(builder, options);

            return builder.ToString();
        }

        // This only converts this node to a JSON string and does
        // NOT serialize it into a file. The caller must take care
        // of this task by writing the string into a file.
        void AddToJson(StringBuilder builder, JsonOptions options = JsonOptions.None)
        {
            // Both flags are read once here, and the same options are passed to every nested call,
            // so they apply to the whole subtree.
            bool dropNulls = (options & JsonOptions.DropNulls) != 0;
            bool escapePath = (options & JsonOptions.EscapeSolidus) != 0;

            switch (Type)
            {
                case NodeType.BooleanNode:
                    builder.Append(_bool ? "true" : "false");
                    break;
                case NodeType.NumberNode:
                    // The invariant culture keeps the decimal point a period whatever the thread
                    // culture. A decimal keeps its scale, so 1.50M is written as 1.50.
                    builder.Append(_num.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    break;
                case NodeType.StringNode:
                    builder.Append('\"');
                    // rudimentary processing of '\' characters
                    foreach (Char ch in _string)
                        switch (ch)
                        {
                            // Quotes and backslashes are always escaped; a forward slash is
                            // escaped only under EscapeSolidus.
                            case '\"':
                                builder.Append("\\\"");
                                break;
                            case '\\':
                                builder.Append("\\\\");
                                break;
                            case '/':
                                builder.Append(escapePath ? "\\/" : "/");
                                break;
                            case '\b':
                                builder.Append("\\b");
                                break;
                            case '\f':
                                builder.Append("\\f");
                                break;
                            case '\n':
                                builder.Append("\\n");
                                break;
                            case '\r':
                                builder.Append("\\r");
                                break;
                            case '\t':
                                builder.Append("\\t");
                                break;
                            default:
                                if (ch <= 0x1F)
                                    builder.Append($"\\u{(int)ch:x4}");
                                else
                                    builder.Append(ch);
                                break;
                        }
                    builder.Append('\"');
                    break;
                case NodeType.ArrayNode:
                    builder.Append('[');
                    // k counts the elements actually written, so under DropNulls commas go only
                    // between kept elements; for example, [1,null,2] is written as [1,2].
                    int k = 0;
                    for (int i = 0; i < _array.Count; i++)
                    {
                        if (dropNulls && _array[i].IsNull) continue;
                        if (k++ > 0)
                            builder.Append(',');
                        _array[i].AddToJson(builder, options);
                    }
                    builder.Append(']');
                    break;
                case NodeType.ObjectNode:
                    builder.Append('{');

                    int n = 0;
                    // Members are written in the map's own enumeration order, because SortMembers
                    // is honoured only by the pretty writer.
                    foreach (var pair in _map)
                    {
                        if (dropNulls && pair.Value.IsNull) continue;
                        if (n++ > 0)
                            builder.Append(',');
                        // Keys go through a temporary string node so they get exactly the same
                        // escaping as string values.
                        NewString(pair.Key).AddToJson(builder, options);
                        builder.Append(':');
                        pair.Value.AddToJson(builder, options);
                    }
                    builder.Append('}');
                    break;
                // Null nodes, and any Type not listed above, print as null. Under DropNulls they
                // print nothing at all, even at the top level.
                default:
                    if (!dropNulls)
                        builder.Append("null");
                    break;
            }
        }

        /// <summary>
        /// Only arrays and objects are laid out here; scalars and keys are handed to AddToJson, so
        /// escaping is shared. Children sit at (level + 1) * tabSize spaces and the closing bracket
        /// at level * tabSize. With the default tabSize of 4, a top-level object's members start
        /// after 4 spaces and its closing brace sits at column 0.
        /// </summary>
        public void AddToPrettyJson(StringBuilder builder, JsonOptions options = JsonOptions.None,
                                    int tabSize = 4, int level = 0)
        {
            switch (Type)
            {
                case NodeType.ArrayNode:
                    builder.Append("[\r\n");
                    int k = 0;
                    for (int i = 0; i < _array.Count; i++)
                    {
                        if ((options & JsonOptions.DropNulls) != 0 && _array[i].IsNull) continue;
                        if (k++ > 0)
                            builder.Append(",\r\n");
                        builder.Append(new string(' ', (level + 1) * tabSize));
                        _array[i].AddToPrettyJson(builder, options, tabSize, level + 1);
                    }
                    // An array with no written elements still emits two line breaks between its
                    // brackets.
                    builder.Append("\r\n" + new string(' ', level * tabSize) + "]");
                    break;
                case NodeType.ObjectNode:
                    // Sorting copies the members into a SortedDictionary ordered by the default
                    // string comparer; the node's own map is left untouched.
                    IDictionary<string, Node> kids = _map;
                    if ((options & JsonOptions.SortMembers) != 0)
                        kids = new SortedDictionary<string, Node>(_map);

                    builder.Append("{\r\n");

                    int n = 0;
                    foreach (var pair in kids)
                    {
                        if ((options & JsonOptions.DropNulls) != 0 && pair.Value.IsNull) continue;
                        if (n++ > 0)
                            builder.Append(",\r\n");
                        builder.Append(new string(' ', (level + 1) * tabSize));
                        NewString(pair.Key).AddToJson(builder, options);
                        // Pretty mode puts a space after the colon, which compact mode does not.
                        builder.Append(": ");
                        pair.Value.AddToPrettyJson(builder, options, tabSize, level + 1);
                    }
                    builder.Append( "\r\n" + new string(' ', level * tabSize) + "}");
                    break;
                default:
                    AddToJson(builder, options);
                    break;
            }
        }

        // ARRAY METHODS

        public void Add(Node node)
        {
            // Non-array nodes ignore Add silently. The child's Parent is overwritten, so a node
            // added to two containers points at the last one.
            if (Type == NodeType.ArrayNode)
            {
                node.Parent = this;
                _array.Add(node);
            }
        }

        /// <summary>
        /// The scalar Add helpers return this container for chaining. AddArray and AddObject
        /// instead return the new child, so the chain continues inside it until Return climbs back
        /// out.
        /// </summary>
        public Node AddNull()
        {
            Add(NewNull());
            return this;
        }

        public Node AddBool(bool initialValue = false)
        {
            Add(NewBool(initialValue));
            return this;
        }

        public Node AddNumber(decimal initialValue = 0.0M)
        {
            Add(NewNumber(initialValue));
            return this;
        }

        public Node AddString(string initialValue = "")
        {
            Add(NewString(initialValue));
            return this;
        }

        public Node AddArray()
        {
            var newArray = NewArray();
            Add(newArray);
            return newArray;
        }

        public Node AddObject()
        {
            var newObj = NewObject();
            Add(newObj);
            return newObj;
        }

        // OBJECT METHODS

        public void Set(string key, Node node)
        {
            // Non-object nodes ignore the call.
            if (Type == NodeType.ObjectNode)
            {
                node.Parent = this;
                _map.Add(key, node);
            }
        }

        /// <summary>
        /// Negative indexes and non-array nodes are ignored; where the node lands for a given index
        /// is left to Array.Set.
        /// </summary>
        public void Set(int index, Node node)
        {
            if (Type == NodeType.ArrayNode && index >= 0)
            {
                node.Parent = this;
                _array.Set(index, node);
            }
        }

        /// <summary>
        /// Lets path-style string keys address either kind of container. On an array the key goes
        /// through KeyToIndex, so a non-numeric key becomes -1 and Set(int, Node) ignores it.
        /// </summary>
        public void SetChild(string key, Node node, bool zeroBasedIndexing = true)
        {
            if (Type == NodeType.ObjectNode)
                Set(key, node);
            else if (Type == NodeType.ArrayNode)
                Set(KeyToIndex(key, zeroBasedIndexing), node);
        }

        /// <summary>
        /// Like the Add helpers, the scalar Set helpers return this object, while SetArray and
        /// SetObject return the new child.
        /// </summary>
        public Node SetNull(string key)
        {
            Set(key, NewNull());
            return this;
        }

        public Node SetBool(string key, bool initialValue = false)
        {
            Set(key, NewBool(initialValue));
            return this;
        }

        public Node SetNumber(string key, decimal initialValue = 0.0M)
        {
            Set(key, NewNumber(initialValue));
            return this;
        }

        public Node SetString(string key, string initialValue = "")
        {
            Set(key, NewString(initialValue));
            return this;
        }

        public Node SetArray(string key)
        {
            var newArray = NewArray();
            Set(key, newArray);
            return newArray;
        }

        public Node SetObject(string key)
        {
            var newObj = NewObject();
            Set(key, newObj);
            return newObj;
        }

        /// <summary>
        /// Returns the shared Null rather than null when there is no parent, so a chain that climbs
        /// past the root keeps operating on a real node.
        /// </summary>
        public Node Return() => Parent ?? Null;

        /// <summary>
        /// Empties whichever container exists, but leaves Type and any scalar payload unchanged.
        /// </summary>
        public void Clear()
        {
            _array?.Clear();
            _map?.Clear();
        }

        public bool Contains(string key) => Type == NodeType.ObjectNode && _map.ContainsKey(key);
        bool Contains(int index) => Type == NodeType.ArrayNode && index >= 0 && index < _array.Count;

        /// <summary>
        /// Mirrors GetChild's key handling, so for arrays the same zero- or one-based conversion
        /// decides membership.
        /// </summary>
        bool ContainsChild(string key, bool zeroBasedIndexing = true)
        {
            if (Type == NodeType.ObjectNode)
                return _map.ContainsKey(key);

            if (Type == NodeType.ArrayNode)
            {
                int index = KeyToIndex(key, zeroBasedIndexing);
                return (index >= 0) && (index < _array.Count);
            }

            return false;
        }

        /// <summary>
        /// Makes a deep copy: fresh empty containers replace other's, and each child is copied
        /// recursively through NewCopy and attached with Add or Set. As a result no child node is
        /// shared with other, and the copied children point at this node as Parent. Type is
        /// assigned before the loops because Add and Set do nothing unless Type already matches.
        /// This node's own Parent is not changed.
        /// </summary>
        public void CopyOf(Node other)
        {
            Clear();
            Type = other.Type;
            _bool = other._bool;
            _num = other._num;
            _string = other._string;
            _array = other._array == null ? null : NewArray()._array;
            _map = other._map == null ? null : NewObject()._map;
            if (other.IsArray)
                foreach (var child in other._array)
                    Add(NewCopy(child));
            else if (other.IsObject)
                foreach (var key in other._map.Keys)
                    Set(key, NewCopy(other._map[key]));
        }

        /// <summary>
        /// Walks a delimited path one segment at a time through GetChild. Any of . &gt; &lt; [ ]
        /// ends a segment, a doubled delimiter stands for that character literally, and empty
        /// segments are skipped. For example, a.b[0] splits into a, b and 0, taking key a, then key
        /// b, then element 0; x..y is the single key x.y.
        /// </summary>
        public Node Find(string path, bool zeroBasedIndexing = true)
        {
            Node n = this;
            char[] chars = path.ToCharArray();
            int charsLength = chars.Length;
            StringBuilder builder = new StringBuilder();

            // Stops consuming the path once a step yields null.
            for (int i = 0; i < charsLength && n != null; i++)
            {
                char c = chars[i];

                switch (c)
                {
                    case '.':
                    case '>':
                    case '<':
                    case '[':
                    case ']':
                        // A doubled delimiter appends one copy and skips the second character.
                        if (i + 1 < charsLength && chars[i + 1] == c)
                        {
                            builder.Append(c);
                            i += 1;
                        }
                        else
                        {
                            string key = builder.ToString();
                            if (!string.IsNullOrEmpty(key))
                                n = n.GetChild(key, zeroBasedIndexing);
                            builder.Clear();
                        }
                        break;
                    default:
                        builder.Append(c);
                        break;
                }
            }

            // The text after the last delimiter is the final segment, because the loop only looks
            // a segment up when it meets a delimiter.
            string extra = builder.ToString();
            if (!string.IsNullOrEmpty(extra))
                n = n.GetChild(extra, zeroBasedIndexing);

            return n;
        }

        public Node Get(int index)
        {
            return (Type == NodeType.ArrayNode) ?
                _array.Get(index) :
                Null;
        }

        public Node Get(string key)
        {
            return (Type == NodeType.ObjectNode) ?
                _map[key] :
                Null;
        }

        /// <summary>
        /// Each typed getter returns defaultValue when the lookup yields null, the Null node or a
        /// node of another type; the null check covers whatever the collection hands back for a
        /// miss.
        /// </summary>
        public bool GetBoolValue(int index, bool defaultValue = false)
        {
            Node n = Get(index);
            if ((n != null) && (n.Type == NodeType.BooleanNode))
                return n.BoolValue;
            return defaultValue;
        }

        public bool GetBoolValue(string key, bool defaultValue = false)
        {
            Node n = Get(key);
            if ((n != null) && (n.Type == NodeType.BooleanNode))
                return n.BoolValue;
            return defaultValue;
        }

        public decimal GetNumberValue(int index, decimal defaultValue = 0.0M)
        {
            Node n = Get(index);
            if ((n != null) && (n.Type == NodeType.NumberNode))
                return n.NumberValue;
            return defaultValue;
        }

        public decimal GetNumberValue(string key, decimal defaultValue = 0.0M)
        {
            Node n = Get(key);
            if ((n != null) && (n.Type == NodeType.NumberNode))
                return n.NumberValue;
            return defaultValue;
        }

        public string GetString(int index, string defaultValue = "")
        {
            Node n = Get(index);
            if ((n != null) && (n.Type == NodeType.StringNode))
                return n.StringValue;
            return defaultValue;
        }

        public string GetString(string key, string defaultValue = "")
        {
            Node n = Get(key);
            if ((n != null) && (n.Type == NodeType.StringNode))
                return n.StringValue;
            return defaultValue;
        }

        /// <summary>
        /// Object keys are used as they are; array keys are parsed with KeyToIndex; scalar nodes
        /// give Null.
        /// </summary>
        public Node GetChild(string key, bool zeroBasedIndexing = true)
        {
            if (Type == NodeType.ObjectNode)
                return _map[key];

            if (Type == NodeType.ArrayNode)
                return _array.Get(KeyToIndex(key, zeroBasedIndexing));

            return Null;
        }

        /// <summary>
        /// Non-objects give an empty sequence, and sortMembers switches to the map's ascending key
        /// order.
        /// </summary>
        public IEnumerable<string> GetMembers(bool sortMembers = false) => (Type == NodeType.ObjectNode) ? 
                                                                            (sortMembers ? _map.KeysAscending : _map.Keys) :
                                                                            new string[] {};

        /// <summary>
        /// One-based mode subtracts one, so 1 maps to 0 and 0 maps to -1. Text that int.TryParse
        /// rejects also gives -1, which the bounds checks treat as missing.
        /// </summary>
        public static int KeyToIndex(string key, bool zeroBasedIndexing = true)
        {
            if (int.TryParse(key, out int index))
                return zeroBasedIndexing ? index : index - 1;
            return -1;
        }

        /// <summary>
        /// Bounds are checked here, so an out-of-range index or a non-array node returns Null and
        /// changes nothing.
        /// </summary>
        public Node Remove(int index)
        {
            Node result = Null;
            if (Type == NodeType.ArrayNode && index >= 0 && index < _array.Count)
            {
                result = _array.Get(index);
                _array.RemoveAt(index);
            }
            return result;
        }

        public Node Remove(string key)
        {
            Node result = Null;
            if (Type == NodeType.ObjectNode && _map.ContainsKey(key))
            {
                result = _map[key];
                _map.Remove(key);
            }
            return result;
        }

        /// <summary>
        /// Combines both Remove overloads behind a string key, converting it for arrays the same
        /// way GetChild does.
        /// </summary>
        public Node RemoveChild(string key, bool zeroBasedIndexing = true)
        {
            Node result = Null;
            if (Type == NodeType.ObjectNode)
            {
                if (_map.ContainsKey(key))
                {
                    result = _map[key];
                    _map.Remove(key);
                }
            }
            else if (Type == NodeType.ArrayNode)
            {
                int index = KeyToIndex(key, zeroBasedIndexing);
                if (index >= 0 && index < _array.Count)
                {
                    result = _array.Get(index);
                    _array.RemoveAt(index);
                }
            }
            return result;
        }

        // CONSTRUCTORS

        public static Node NewNull() => new Node();

        /// <summary>
        /// CopyOf calls this for each child, so copying recurses through the whole subtree.
        /// </summary>
        static Node NewCopy(Node other)
        {
            var node = new Node();
            node.CopyOf(other);
            return node;
        }

        /// <summary>
        /// The object initializers can assign Type and the private payload fields because they run
        /// inside the class.
        /// </summary>
        public static Node NewBool(bool initialValue = false) => new Node() {Type = NodeType.BooleanNode, _bool = initialValue};

        public static Node NewNumber(decimal initialValue = 0.0M) => new Node() {Type = NodeType.NumberNode, _num = initialValue};

        public static Node NewString(string initialValue = "") => new Node() {Type = NodeType.StringNode, _string = initialValue};

        public static Node NewArray() => new Node() {Type = NodeType.ArrayNode, _array = new Array<Node>(() => new Node())};

        public static Node NewObject() => new Node() {Type = NodeType.ObjectNode, _map = new Map<Node>(false, () => new Node())};

        // This method is used to create nodes when reading stuff
        // from files--everything is a string! This method attempts
        // to figure out what type of node to pass as the newValue.
        public static Node NewAutoValue(string newValue)
        {
            // The else belongs to the inner if. Text that matches numPattern but that
            // decimal.TryParse still rejects (for example, more digits than a decimal holds) falls
            // out to NewNull, and null or empty text also gives NewNull. For example, -12.5
            // becomes a number, while 1e5 and .5 do not match and stay strings.
            if (!string.IsNullOrEmpty(newValue))
                if (numPattern.IsMatch(newValue))
                {
                    if (decimal.TryParse(newValue, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out decimal n))
                        return NewNumber(n);
                }
                else
                    return NewString(newValue);
            return NewNull();
        }

        /// <summary>
        /// Only type[0] is checked, in either case: B parses true/false or a zero or nonzero
        /// integer, N parses an invariant-culture decimal, and S keeps the text as it is. A type
        /// that fails to parse, or is unknown or empty, falls back to NewAutoValue.
        /// </summary>
        public static Node NewValue(string type, string newValue)
        {
            if (!string.IsNullOrEmpty(type))
                switch (type[0])
                {
                    case 'B':
                    case 'b':
                        if (bool.TryParse(newValue, out bool boolValue))
                            return NewBool(boolValue);
                        else if (int.TryParse(newValue, out int intValue))   // some databases use ints to represent bools
                            return NewBool(intValue != 0);
                        break;
                    case 'N':
                    case 'n':
                        // A third character l marks a null type name such as Null. The value is
                        // then still guessed by NewAutoValue, so empty text gives a null node,
                        // while Null with 5 gives the number 5.
                        if (type.Length > 2 && (type[2] == 'l' || type[2] == 'L'))
                            break;  // this is a null/Null/NULL type, so fall thru to return node below
                        if (decimal.TryParse(newValue, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out decimal result))
                            return NewNumber(result);
                        break;
                    case 'S':
                    case 's':
                        return NewString(newValue);
                    default:
                        break;
                }
            
            return NewAutoValue(newValue);
        }

        /// <summary>
        /// Only clears the back link; the former parent's collection still holds this node.
        /// </summary>
        public void DetachFromParent()
        {
            Parent = null;
        }

        // IEnumerable implementation

        public IEnumerator<Node> GetEnumerator() => (Type == NodeType.ArrayNode) ?
                                                      _array.GetEnumerator() : 
                                                      (Type == NodeType.ObjectNode) ?
                                                        _map.Values.GetEnumerator() :
                                                        new List<Node>().GetEnumerator();  // any empty list

        /// <summary>
        /// The non-generic enumerator makes the same choice of sequence as the generic one.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => (Type == NodeType.ArrayNode) ?
                                                                                           _array.GetEnumerator() :
                                                                                           (Type == NodeType.ObjectNode) ?
                                                                                             _map.Values.GetEnumerator() :
                                                                                             new List<Node>().GetEnumerator();  // any empty list


        // PROPERTIES

        public int Count => (Type == NodeType.ArrayNode) ?
                            _array.Count :
                            (Type == NodeType.ObjectNode) ?
                            _map.Count :
                            0;
        /// <summary>
        /// True only for arrays or objects that hold at least one element or member.
        /// </summary>
        public bool HasChildren => Count > 0;

        public bool CanHaveChildren => (Type == NodeType.ArrayNode || Type == NodeType.ObjectNode);

        public bool IsNull => Type == NodeType.NullNode;

        public bool IsNotNull => Type != NodeType.NullNode;

        public bool IsBool => Type == NodeType.BooleanNode;

        public bool IsNumber => Type == NodeType.NumberNode;

        public bool IsString => Type == NodeType.StringNode;

        public bool IsArray => Type == NodeType.ArrayNode;

        public bool IsObject => Type == NodeType.ObjectNode;

        // HELPER METHODS

        public IEnumerable<T> TranslateArray<T>(Func<Node, T> translator)
        {
            // Runs lazily: translator is called once per element as the caller enumerates, and
            // nothing is produced for non-arrays.
            if (IsArray)
                foreach (var node in _array)
                    yield return translator.Invoke(node);
        }

        /// <summary>
        /// Accepts an optional sign, at least one digit and an optional fraction with digits on
        /// both sides of the point. Exponents, leading or trailing points and surrounding spaces do
        /// not match.
        /// </summary>
        static Regex numPattern = new Regex(@"^(-|\+)?[0-9]+([.][0-9]+)?$");
    }  // of class Node
}  // of namespace LANVELIN.Json
