/*
 * Wraps one string so it can be used wherever a string is expected. Implicit conversions run in
 * both directions, and equality, hashing, comparison, IConvertible conversions and character
 * enumeration are each forwarded to the wrapped string. Only a constructor sets the wrapped value
 * and nothing changes it later, so a wrapper's hash stays stable while it sits in a hash set or
 * dictionary key. A wrapper built from a null string holds null, and members that call a method on
 * it, such as GetHashCode, Equals and GetEnumerator, then throw NullReferenceException.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace ZENMETRA.Common.Types.Basic
{
    internal class NString : IComparable, ICloneable, IConvertible, IComparable<String>, IEnumerable<char>, IEnumerable, IEquatable<String>
    {
        public String InternalStr
        {
            get
            {
                return fInternalStr;
            }
        }

        private String fInternalStr = "";

        /// <summary>
        /// Copies the characters into a new string, so later changes to the array do not affect the
        /// wrapper, and a null array yields an empty string.
        /// </summary>
        public NString(char[] value)
        {
            fInternalStr = new String(value);
        }

        public NString(String value)
        {
            fInternalStr = value;
        }

        //NString to string
        public static implicit operator string(NString s)
        {
            // A null wrapper throws NullReferenceException here instead of converting to a null
            // string.
            return s.InternalStr;
        }

        //string to NString
        public static implicit operator NString(String s)
        {
            // Each conversion allocates a new wrapper, so converting the same string twice gives
            // two distinct objects that still compare equal with ==.
            return new NString(s);
        }

        public static bool operator ==(NString a, NString b)
        {
            // Compares contents ordinally. A null wrapper equals only another null wrapper.
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
                return ReferenceEquals(a, b);
            // The string == operator compares ordinally, so this agrees with Equals(string) but
            // not necessarily with the culture-sensitive CompareTo.
            return a.InternalStr == b.InternalStr;
        }

        public static bool operator !=(NString a, NString b)
        {
            return !(a == b);
        }

        public override int GetHashCode()
        {
            // Hashes exactly like the wrapped text, which keeps it consistent with Equals for
            // wrappers and strings holding the same characters.
            return fInternalStr.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            // Returns true for a string or a wrapper with the same text.
            return fInternalStr.Equals(obj is NString ? ((NString)obj).InternalStr : obj);
        }

        /// <summary>
        /// Ordering follows string.CompareTo, which compares under the current culture, unlike the
        /// ordinal == operator.
        /// </summary>
        public int CompareTo(object obj)
        {
            // Accepts a string, a wrapper or null. Any other argument throws ArgumentException.
            return fInternalStr.CompareTo(obj is NString ? ((NString)obj).InternalStr : obj);
        }

        public object Clone()
        {
            // Returns the wrapped string as object, not an NString, so casting the result to
            // NString throws InvalidCastException.
            return fInternalStr.Clone();
        }

        public TypeCode GetTypeCode()
        {
            return fInternalStr.GetTypeCode();
        }

        public Boolean ToBoolean(IFormatProvider provider)
        {
            // The To... methods parse the text and throw FormatException or OverflowException on
            // text they cannot convert; for numeric, Boolean and DateTime targets a null wrapped
            // string gives the type's default.
            return Convert.ToBoolean(fInternalStr, provider);
        }

        public byte ToByte(IFormatProvider provider)
        {
            return Convert.ToByte(fInternalStr, provider);
        }

        public char ToChar(IFormatProvider provider)
        {
            // Needs text of exactly one character; any other length throws FormatException.
            return Convert.ToChar(fInternalStr, provider);
        }

        public DateTime ToDateTime(IFormatProvider provider)
        {
            return Convert.ToDateTime(fInternalStr, provider);
        }

        public decimal ToDecimal(IFormatProvider provider)
        {
            return Convert.ToDecimal(fInternalStr, provider);
        }

        public double ToDouble(IFormatProvider provider)
        {
            return Convert.ToDouble(fInternalStr, provider);
        }

        public short ToInt16(IFormatProvider provider)
        {
            return Convert.ToInt16(fInternalStr, provider);
        }

        public int ToInt32(IFormatProvider provider)
        {
            return Convert.ToInt32(fInternalStr, provider);
        }

        public long ToInt64(IFormatProvider provider)
        {
            return Convert.ToInt64(fInternalStr, provider);
        }

        public sbyte ToSByte(IFormatProvider provider)
        {
            return Convert.ToSByte(fInternalStr, provider);
        }

        public float ToSingle(IFormatProvider provider)
        {
            return Convert.ToSingle(fInternalStr, provider);
        }

        public string ToString(IFormatProvider provider)
        {
            return Convert.ToString(fInternalStr, provider);
        }

        public object ToType(Type conversionType, IFormatProvider provider)
        {
            // Goes through Convert.ChangeType on the string, so the target must be reachable from
            // a string, such as a primitive numeric type; other targets throw
            // InvalidCastException.
            return Convert.ChangeType(fInternalStr, conversionType, provider);
        }

        public ushort ToUInt16(IFormatProvider provider)
        {
            return Convert.ToUInt16(fInternalStr, provider);
        }

        public uint ToUInt32(IFormatProvider provider)
        {
            return Convert.ToUInt32(fInternalStr, provider);
        }

        public ulong ToUInt64(IFormatProvider provider)
        {
            return Convert.ToUInt64(fInternalStr, provider);
        }

        public int CompareTo(string other)
        {
            return fInternalStr.CompareTo(other);
        }

        public IEnumerator<char> GetEnumerator()
        {
            // The string's CharEnumerator implements IEnumerator<char>, so foreach and LINQ walk
            // the wrapper's characters.
            return fInternalStr.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return fInternalStr.GetEnumerator();
        }

        /// <summary>
        /// Ordinal comparison that returns false for a null argument.
        /// </summary>
        public bool Equals(string other)
        {
            return fInternalStr.Equals(other);
        }
    }
}
