/*
 * Wraps one string and converts it on demand to bool, char, color, numbers, enums or string, with
 * each conversion falling back to a caller-given or built-in default when the text is null, empty
 * or unparsable. Numeric parsing uses the invariant culture, so "1.5" reads the same under any
 * machine locale. The implicit operators route to the no-argument conversions, which is what lets
 * parsed fields such as those on ReportTableColumn be assigned straight from a StringArray
 * element. After construction only CopyFrom changes the wrapped text.
 */
using System;
using System.Globalization;
using System.Drawing;



namespace LANVELIN
{
    public class StringValue
    {
        private string value = "";
        
        public StringValue()
        {
            value = "";
        }

        /// <summary>
        /// initValue is kept as given, so a null here makes ToString() return null.
        /// </summary>
        public StringValue(string initValue)
        {
            value = initValue;
        }

        /// <summary>
        /// other must not be null, because CopyFrom reads its field directly.
        /// </summary>
        public StringValue(StringValue other)
        {
            CopyFrom(other);
        }

        public void CopyFrom(StringValue other)
        {
            value = other.value;
        }

        public bool HasValue()
        {
            return !string.IsNullOrEmpty(value);
        }
        public bool IsEmpty()
        {
            return string.IsNullOrEmpty(value);
        }

        /// <summary>
        /// Accepts any integer that fits in a long, so "99999999999" passes here even though ToInt
        /// overflows on it and returns its default.
        /// </summary>
        public bool IsInteger()
        {
            var val = 0L;
            return !string.IsNullOrEmpty(value) && long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture.NumberFormat, out val);
        }
        public bool IsDouble()
        {
            var val = 0.0;
            return !string.IsNullOrEmpty(value) && double.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture.NumberFormat, out val);
        }


        public bool ToBool() => ToBool(false);
        /// <summary>
        /// Tries "true"/"false" first, case-insensitively, then integers where any nonzero value is
        /// true: "2" gives true, "0" gives false, "yes" gives the default.
        /// </summary>
        public bool ToBool(bool defaultReturnValue)
        {
            var retval = defaultReturnValue;

            if (!string.IsNullOrEmpty(value))
            {
                //if it failed to parse then try and parse the inner value as an int, otherwise try just .NET's parser.
                if (!bool.TryParse(value, out retval))
                {
                    var val = 0;
                    // A failed bool.TryParse has already set retval to false, so the else branch
                    // has to restore the default.
                    if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture.NumberFormat, out val))
                        retval = val != 0;
                    else
                        retval = defaultReturnValue;
                }
            }

            return retval;
        }
        
        public char ToChar() => ToChar((char)0x0);
        /// <summary>
        /// Only the first character is returned, so "abc" gives 'a'; empty or null text gives the
        /// default, (char)0 for the no-argument form.
        /// </summary>
        public char ToChar(char defaultReturnValue)
        {
            var retval = defaultReturnValue;

            if (!string.IsNullOrEmpty(value))
            {
                retval = value[0];
            }

            return retval;
        }
        
        public System.Drawing.Color ToColor() => ToColor(System.Drawing.Color.Transparent);
        public System.Drawing.Color ToColor(System.Drawing.Color defaultReturnValue)
        {
            var retval = defaultReturnValue;
            
            if (!string.IsNullOrEmpty(value))
            {
                var val = 0;

                // Reads a non-negative integer as a packed color with red in the lowest byte: 255
                // is red, 65280 is green, 16711680 is blue, and alpha is always 255; negative or
                // non-integer text keeps the default, Transparent for the no-argument form.
                if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture.NumberFormat, out val) && val >= 0)
                {
                    var r = val % 256;
                    var g = (val / 256) % 256;
                    var b = (val / 256 / 256) % 256;
                    retval = System.Drawing.Color.FromArgb(255, r, g, b);
                }
            }
            return retval;
        }

        public double ToDouble() => ToDouble(0.0);
        public double ToDouble(double defaultReturnValue)
        {
            var retval = defaultReturnValue;

            if (!string.IsNullOrEmpty(value))
            {
                // double.TryParse writes 0 on failure, so the default is put back explicitly; the
                // float, int and short forms follow the same pattern.
                if (!double.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture.NumberFormat, out retval))
                    retval = defaultReturnValue;
            }
            return retval;
        }
        
        public T ToEnum<T>(T defaultReturnValue)
        {
            try
            {
                var val = (ulong)0;
                var t = typeof(T);
                
                // Numeric text goes through Enum.ToObject even when it matches no defined member;
                // if T is not an enum, the ArgumentException that follows is caught and the
                // default is returned.
                if (UInt64.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture.NumberFormat, out val))
                {
                    return (T)Enum.ToObject(t, val);
                }

                if (t.IsEnum)
                {
                    // Turns "|" and "+" into ", " so that "A|B" or "a+b" parses as combined flags,
                    // with names matched case-insensitively; null or unknown names throw and end
                    // in the default.
                    return (T)Enum.Parse(t, value.Replace("|", ", ").Replace("+", ", "), true);
                }
            }
            catch
            {
                // The value type may just not be an Enum.
            }
            return defaultReturnValue;
        }

        public float ToFloat() => ToFloat(0.0f);
        public float ToFloat(float defaultReturnValue)
        {
            var retval = defaultReturnValue;

            if (!string.IsNullOrEmpty(value))
            {
                if (!float.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture.NumberFormat, out retval))
                    retval = defaultReturnValue;
            }
            return retval;
        }

        public int ToInt() => ToInt(0);
        public int ToInt(int defaultReturnValue)
        {
            var retval = defaultReturnValue;

            if (!string.IsNullOrEmpty(value))
            {
                // Text such as "12.5" or anything beyond the int range fails to parse here and
                // yields the default.
                if (!int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture.NumberFormat, out retval))
                    retval = defaultReturnValue;
            }
            return retval;
        }

        public short ToShort() => ToShort((short)0);
        public short ToShort(short defaultReturnValue)
        {
            var retval = defaultReturnValue;

            if (!string.IsNullOrEmpty(value))
            {
                if (!short.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture.NumberFormat, out retval))
                    retval = defaultReturnValue;
            }
            return retval;
        }

        public override string ToString()
        {
            return value;
        }
        /// <summary>
        /// Null and empty text are treated alike, both giving defaultReturnValue.
        /// </summary>
        public string ToString(string defaultReturnValue)
        {
            if (!string.IsNullOrEmpty(value))
                return value;
            return defaultReturnValue;
        }

        #region Implicit Operators

        /// <summary>
        /// These conversions use the no-argument defaults (false, '\0', Transparent, 0), so
        /// unparsable text cannot be told apart from a real zero, and a null StringValue reference
        /// throws.
        /// </summary>
        public static implicit operator bool(StringValue value) { return value.ToBool(); }
        public static implicit operator char(StringValue value) { return value.ToChar(); }
        public static implicit operator Color(StringValue value) { return value.ToColor(); }
        public static implicit operator double(StringValue value) { return value.ToDouble(); }
        public static implicit operator float(StringValue value) { return value.ToFloat(); }
        public static implicit operator int(StringValue value) { return value.ToInt(); }
        public static implicit operator string(StringValue value) { return value.ToString(); }

        #endregion Implicit Operators
    }
}
