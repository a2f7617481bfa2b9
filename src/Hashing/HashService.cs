/*
 * Computes hex digests of strings, returned as lowercase hex with no separators. Hash upper-cases
 * the mode and dispatches to MD5, SHA1, SHA256 or SHA512. "TY" chains them: it takes the SHA512
 * hex of the text, appends a fixed suffix, then passes the result to HashWithSuffix variant 1,
 * which appends further fixed segments and takes MD5. Text is encoded with Encoding.Default, so
 * digests of non-ASCII text depend on the platform's default encoding. Unrecognised modes return
 * an empty string.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;

namespace Hashing
{
    public class HashService
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string Hash(string text, string mode)
        {
            string result = "";
            string upperMode = (string)ToUpperCase(mode);
            if (IsEqualValue(upperMode, "TY"))
            {
                // The 128-character SHA512 hex gets the fixed suffix, variant 1 then adds three
                // more fixed pieces joined by dots, and the result is a 32-character MD5 hex.
                result = HashWithSuffix((string)ConcatValue(Sha512Hex(text), "WFBJ"), 1);
            }
            else if (IsEqualValue(upperMode, "MD5"))
            {
                result = HashWithSuffix(text, 0);
            }
            else if (IsEqualValue(upperMode, "SHA1"))
            {
                result = Sha1Hex(text);
            }
            else if (IsEqualValue(upperMode, "SHA256"))
            {
                result = Sha256Hex(text);
            }
            else if (IsEqualValue(upperMode, "SHA512"))
            {
                result = Sha512Hex(text);
            }
            return result;
        }

        /// <summary>
        /// Any variant other than 1 hashes the text unchanged, which is how the MD5 mode gets a
        /// plain MD5 digest.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string HashWithSuffix(string text, int variant)
        {
            if (variant == 1)
            {
                string separator = ".";
                text = (string)ConcatValue(text, "_www");
                text += separator;
                text = (string)ConcatValue(text, "evvalor");
                text += separator;
                text = (string)ConcatValue(text, "cn");
            }
            // BitConverter yields upper-case pairs such as "AB-CD-...". Removing the dashes and
            // lower-casing gives 32 characters for MD5's 16 bytes.
            return (string)ToLowerText(ReplaceText(ToHexText(new MD5CryptoServiceProvider().ComputeHash((byte[])EncodeBytes(GetDefaultEncodingObj(), text))), "-", ""));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string Sha1Hex(string text)
        {
            // Uses the same hex normalisation as HashWithSuffix. SHA1's 20 bytes give 40
            // characters.
            return (string)ToLowerText(ReplaceText(ToHexText(ComputeHashBytes(new SHA1CryptoServiceProvider(), EncodeBytes(GetDefaultEncodingObj(), text))), "-", ""));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string Sha256Hex(string text)
        {
            // SHA256's 32 bytes give 64 characters.
            return (string)ToLowerText(((string)ToHexText(ComputeHashBytes(new SHA256Managed(), ((Encoding)GetDefaultEncodingObj()).GetBytes(text)))).Replace("-", ""));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string Sha512Hex(string text)
        {
            // SHA512's 64 bytes give 128 characters, which is the input the TY mode extends before
            // its MD5 step.
            return (string)ToLowerText(ReplaceText(ToHexText(ComputeHashBytes(new SHA512Managed(), EncodeBytes(GetDefaultEncodingObj(), text))), "-", ""));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ToUpperCase(object value)
        {
            return ((String)value).ToUpper();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsEqualValue(object left, object right)
        {
            return ((string)left == (string)right);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConcatValue(object first, object second)
        {
            return String.Concat((string)first, (string)second);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetDefaultEncodingObj()
        {
            return Encoding.Default;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object EncodeBytes(object encoding, object value)
        {
            return ((Encoding)encoding).GetBytes((string)value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ToHexText(object bytes)
        {
            return BitConverter.ToString((byte[])bytes);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ReplaceText(object value, object oldValue, object newValue)
        {
            return ((string)value).Replace((string)oldValue, (string)newValue);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ToLowerText(object value)
        {
            return ((string)value).ToLower();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ComputeHashBytes(object algorithm, object data)
        {
            return ((HashAlgorithm)algorithm).ComputeHash((byte[])data);
        }

    }

}
