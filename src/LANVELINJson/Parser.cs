/*
 * Parses JSON text into a Node tree with a character-driven state machine. currState holds the
 * handler for the next character, and each handler either appends to builder, builds a node
 * through AddNode, or switches state. All state is thread-static, so each thread reuses its own
 * buffers and root, and Parse resets everything before each run. Containers become workingNode
 * when opened and are left through PreviousNode, which climbs Parent links, while parsingPair and
 * parsingKey track whether the next string is an object key and whether the next value belongs to
 * pairKey. Parsing is lenient: unlisted characters are skipped, missing values become null, and
 * literals match in any letter case.
 */
using System;
using System.Text;

namespace LANVELIN.Json
{
    public static class Parser
    {
        /// <summary>
        /// Accumulates the characters of the current number, string or key, and is cleared after
        /// each token.
        /// </summary>
        [ThreadStatic] static StringBuilder builder;

        [ThreadStatic] static char[] unicodeSeq;

        [ThreadStatic] static Action currState;

        [ThreadStatic] static char ch;

        /// <summary>
        /// parsingKey means the next string is an object key; parsingPair means the next value
        /// pairs with pairKey.
        /// </summary>
        [ThreadStatic] static bool parsingKey, parsingPair;

        [ThreadStatic] static string pairKey;

        /// <summary>
        /// A hidden array that collects top-level values; it is reused and cleared on each Parse
        /// call on the same thread.
        /// </summary>
        [ThreadStatic] static Node rootNode;

        // this is how we'll keep track of the nodes
        // as we process new text
        [ThreadStatic] static Node workingNode;


        /// <summary>
        /// Feeds each character to the current state, then one trailing '\0' so a number still
        /// being read at the end is finished; for example, input 42 becomes a node only when that
        /// '\0' reaches IntegerState. Only the first top-level value is returned. Empty or
        /// value-less input gives a new null node.
        /// </summary>
        public static Node Parse(string json)
        {
            builder = builder ?? new StringBuilder();
            unicodeSeq = unicodeSeq ?? new char[4];
            rootNode = rootNode ?? Node.NewArray();
            currState = DefaultState;
            ch = '\0';
            parsingPair = parsingKey = false;
            // Clearing and resetting here discards whatever a previous parse left behind,
            // including one that stopped in the middle of a token.
            rootNode.Clear();
            workingNode = rootNode;
            builder.Clear();

            foreach (char c in json)
            {
                ch = c;
                currState();
            }

            if (currState != null)
            {
                ch = '\0';      // act like there is another character
                currState();    // finish up what we were doing
            }

            if (rootNode.HasChildren)
            {
                var node = rootNode.Get(0);
                // Without this, the result would keep the thread's reused root as its Parent.
                node.DetachFromParent();
                return node;
            }
            else
                return Node.NewNull();  // Null Object pattern
        }  // Parse(string)

        /// <summary>
        /// Dispatches on the first character of a token; whitespace, colons and any other unlisted
        /// character are ignored here.
        /// </summary>
        static void DefaultState()
        {
            if ((ch == 'n') || (ch == 'N'))
                currState = NullValueN;
            else if ((ch == 't') || (ch == 'T'))
                currState = TrueValueT;
            else if ((ch == 'f') || (ch == 'F'))
                currState = FalseValueF;
            else if (char.IsDigit(ch) || (ch == '-') || (ch == '+'))
            {
                builder.Append(ch);
                currState = IntegerState;
            }
            else if (ch == '.')
            {
                builder.Append(ch);
                currState = DecimalState;
            }
            else if (ch == '"')
                currState = StringState;
            else if (ch == ',')
            {
                // NULL value
                AddNode(Node.NewNull());
                // A comma met in this state had no value before it, so the null just added fills
                // the slot: [1,,2] parses as [1,null,2]. The flags are then re-armed so that,
                // inside an object, the next string is read as a key.
                parsingPair = parsingKey = workingNode != null && workingNode.IsObject;
            }
            else if (ch == '[')
            {
                // The new array is attached to the current container first and only then becomes
                // workingNode, so its own values land inside it.
                var newNode = Node.NewArray();
                AddNode(newNode);
                // now make this the node we're working on
                workingNode = newNode;
            }
            else if (ch == ']')
            {
                // Climbs to the parent container. Closing past the hidden root leaves workingNode
                // null, and AddNode then drops any further values.
                PreviousNode();
                // CommaState follows every completed value, ready for either a separator or a
                // closing bracket.
                currState = CommaState;
            }
            else if (ch == '{')
            {
                var newNode = Node.NewObject();
                AddNode(newNode);
                // now make this the node we're working on
                workingNode = newNode;
                // Inside a new object, the first string is read as a key.
                parsingPair = parsingKey = true;
            }
            else if (ch == '}')
            {
                // A key with no value before the closing brace, as in {"a":}, gets a null value so
                // the key is kept.
                if (parsingPair && !parsingKey)
                    AddNode(Node.NewNull());    // NULL value
                PreviousNode();
                currState = CommaState;
            }

        }

        /// <summary>
        /// Runs after a complete value: a comma re-arms key reading for objects, and any other
        /// character goes to DefaultState, so a missing comma between values is tolerated.
        /// </summary>
        static void CommaState()
        {
            if (ch == ',')
            {
                currState = DefaultState;
                
                parsingPair = parsingKey = workingNode != null && workingNode.IsObject;
            }
            else
                DefaultState();
        }

        /// <summary>
        /// A missing colon is tolerated, because any other character is treated as the start of the
        /// value.
        /// </summary>
        static void ColonState()
        {
            if (ch == ':')
                currState = DefaultState;
            else
                DefaultState();
        }

        // "n" state

        static void NullValueN()
        {
            // Each letter state advances on the next expected letter in either case. On a
            // mismatch, the partial word and that character are discarded, and parsing resumes in
            // DefaultState with the following character.
            if ((ch == 'u') || (ch == 'U'))
                currState = NullValueU;
            else
                currState = DefaultState;
        }

        static void NullValueU()
        {
            if ((ch == 'l') || (ch == 'L'))
                currState = NullValueL;
            else
                currState = DefaultState;
        }

        static void NullValueL()
        {
            if ((ch == 'l') || (ch == 'L'))
            {
                // Only the complete word null, in any letter case, produces a node.
                AddNode(Node.NewNull());
                currState = CommaState;
            }
            else
                currState = DefaultState;
        }

        // "t" state

        static void TrueValueT()
        {
            if ((ch == 'r') || (ch == 'R'))
                currState = TrueValueR;
            else
                currState = DefaultState;
        }

        static void TrueValueR()
        {
            if ((ch == 'u') || (ch == 'U'))
                currState = TrueValueU;
            else
                currState = DefaultState;
        }

        static void TrueValueU()
        {
            if ((ch == 'e') || (ch == 'E'))
            {
                AddNode(Node.NewBool(true));
                currState = CommaState;
            }
            else
                currState = DefaultState;
        }

        // "f" state

        static void FalseValueF()
        {
            if ((ch == 'a') || (ch == 'A'))
                currState = FalseValueA;
            else
                currState = DefaultState;
        }

        static void FalseValueA()
        {
            if ((ch == 'l') || (ch == 'L'))
                currState = FalseValueL;
            else
                currState = DefaultState;
        }

        static void FalseValueL()
        {
            if ((ch == 's') || (ch == 'S'))
                currState = FalseValueS;
            else
                currState = DefaultState;
        }

        static void FalseValueS()
        {
            if ((ch == 'e') || (ch == 'E'))
            {
                AddNode(Node.NewBool(false));
                currState = CommaState;
            }
            else
                currState = DefaultState;
        }

        // numbers

        static void IntegerState()
        {
            // The number states only collect characters; the number is built when a character
            // arrives that cannot continue it.
            if (char.IsDigit(ch))
                builder.Append(ch);
            else if (ch == '.')
            {
                builder.Append(ch);
                currState = DecimalState;
            }
            else if ((ch == 'e') || (ch == 'E'))
            {
                builder.Append(ch);
                currState = ExponentSignState;
            }
            else
                MakeNumber();
        }

        static void DecimalState()
        {
            if (char.IsDigit(ch))
                builder.Append(ch);
            else if ((ch == 'e') || (ch == 'E'))
            {
                builder.Append(ch);
                currState = ExponentSignState;
            }
            else
                MakeNumber();
        }

        static void ExponentSignState()
        {
            // Accepts a sign or digit directly after e or E and moves to ExponentState.
            if (char.IsDigit(ch) || (ch == '-') || (ch == '+'))
            {
                builder.Append(ch);
                currState = ExponentState;
            }
            else
                MakeNumber();
        }

        static void ExponentState()
        {
            if (char.IsDigit(ch))
                builder.Append(ch);
            else
                MakeNumber();
        }

        /// <summary>
        /// decimal.TryParse with Float accepts the sign, point and exponent collected above. Text
        /// it rejects, such as a lone minus, leaves number at 0, so a 0 node is still added.
        /// </summary>
        static void MakeNumber()
        {
            decimal.TryParse(builder.ToString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out decimal number);
            AddNode(Node.NewNumber(number));
            builder.Clear();
            // The character that ended the number has not been consumed yet, so it is replayed
            // through CommaState; in [1,2] the comma after 1 both completes 1 and acts as the
            // separator.
            currState = CommaState;     // keep current character for this state!
            currState();
        }

        // strings

        static void StringState()
        {
            if (ch == '"')
            {
                // A closing quote finishes either a key, which waits in pairKey until its value
                // arrives, or a string value.
                if (parsingKey)
                {
                    pairKey = builder.ToString();
                    parsingKey = false;
                    // After a key, the parser expects a colon.
                    currState = ColonState;
                }
                else
                {
                    AddNode(Node.NewString(builder.ToString()));
                    currState = CommaState;
                }
                builder.Clear();     // reset for next go-round
            }
            else if (ch == '\\')
                currState = StringEscapeState;
            else
                builder.Append(ch);
        }

        /// <summary>
        /// Handles the character after a backslash: the standard escapes map to their characters,
        /// and any other escaped character is kept together with its backslash, so an escaped q
        /// stays as a backslash followed by q.
        /// </summary>
        static void StringEscapeState()
        {
            switch (ch)
            {
                case '\"':
                    builder.Append('\"');
                    currState = StringState;
                    break;
                case '\\':
                    builder.Append('\\');
                    currState = StringState;
                    break;
                case '/':
                    builder.Append('/');
                    currState = StringState;
                    break;
                case 'b':
                    builder.Append('\b');
                    currState = StringState;
                    break;
                case 'f':
                    builder.Append('\f');
                    currState = StringState;
                    break;
                case 'n':
                    builder.Append('\n');
                    currState = StringState;
                    break;
                case 'r':
                    builder.Append('\r');
                    currState = StringState;
                    break;
                case 't':
                    builder.Append('\t');
                    currState = StringState;
                    break;
                case 'u':
                    // Switches to the hex states, which read up to four hex digits.
                    currState = StringHexState1;
                    break;
                default:
                    builder.Append($"\\{ch}");
                    currState = StringState;
                    break;
            }
        }

        static bool IsHexDigit(char ch) =>
            char.IsDigit(ch) ||
            (ch == 'a') || (ch == 'b') || (ch == 'c') || (ch == 'd') || (ch == 'e') || (ch == 'f') ||
            (ch == 'A') || (ch == 'B') || (ch == 'C') || (ch == 'D') || (ch == 'E') || (ch == 'F');

        static void StringHexState1()
        {
            // Cleared first so leftover digits from an earlier escape cannot leak into a shorter
            // one.
            unicodeSeq[0] = unicodeSeq[1] = unicodeSeq[2] = unicodeSeq[3] = '\0';
            if (IsHexDigit(ch))
            {
                unicodeSeq[3] = ch;
                currState = StringHexState2;
            }
            else
            {
                // With no hex digit at all, only the character after the u is kept.
                builder.Append(ch);
                currState = StringState;
            }
        }

        static void StringHexState2()
        {
            if (IsHexDigit(ch))
            {
                unicodeSeq[2] = unicodeSeq[3];
                unicodeSeq[3] = ch;
                currState = StringHexState3;
            }
            else
            {
                builder.Append(UnicodeSequenceToString());
                builder.Append(ch);
                currState = StringState;
            }
        }

        static void StringHexState3()
        {
            if (IsHexDigit(ch))
            {
                unicodeSeq[1] = unicodeSeq[2];
                unicodeSeq[2] = unicodeSeq[3];
                unicodeSeq[3] = ch;
                currState = StringHexState4;
            }
            else
            {
                builder.Append(UnicodeSequenceToString());
                builder.Append(ch);
                currState = StringState;
            }
        }

        static void StringHexState4()
        {
            if (IsHexDigit(ch))
            {
                unicodeSeq[0] = unicodeSeq[1];
                unicodeSeq[1] = unicodeSeq[2];
                unicodeSeq[2] = unicodeSeq[3];
                unicodeSeq[3] = ch;
                builder.Append(UnicodeSequenceToString());
                currState = StringState;
            }
            else
            {
                builder.Append(UnicodeSequenceToString());
                builder.Append(ch);
                currState = StringState;
            }
        }

        /// <summary>
        /// Trims the '\0' padding, parses the remaining digits as base 16 and casts the result to a
        /// char.
        /// </summary>
        static string UnicodeSequenceToString() => new string((char)Convert.ToInt16(new string(unicodeSeq).Trim('\0'), 16), 1);

        /// <summary>
        /// When a key is pending, the value goes into workingNode under pairKey; otherwise it is
        /// appended. pairKey is used once and parsingPair is cleared, so the next value is not
        /// paired with the same key. Nothing is added once workingNode is null.
        /// </summary>
        static void AddNode(Node node)
        {
            if (workingNode != null)
                if (parsingPair)
                {
                    workingNode.Set(pairKey, node);
                    pairKey = "";
                    parsingPair = false;
                }
                else
                    workingNode.Add(node);
        }

        /// <summary>
        /// Climbs one level. The hidden root has no parent, so closing past it leaves workingNode
        /// null.
        /// </summary>
        static void PreviousNode() => workingNode = workingNode?.Parent;

    }  // of class Parser
}  // of namespace LANVELIN.Json
