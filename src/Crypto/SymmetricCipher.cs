/*
 * Encrypts and decrypts strings with DES or RC2, returning ciphertext as Base64, with the key and
 * IV both cut from one derived string. Encrypt and Decrypt upper-case the mode and dispatch on it:
 * "DES" and "RC2" use the password as given, "TY" uses DES with a fixed suffix appended to the
 * password, and any other mode returns an empty string. DeriveKey wraps the password in two fixed
 * strings, hashes it with MD5 and renders the hash as dash-separated hex, and each cipher method
 * takes fixed substrings of that text as key and IV. Text is turned into bytes and back with
 * Encoding.Default, so ciphertext round-trips only where the default encoding matches. The static
 * helpers each wrap a single framework call.
 */
using System;
using System.IO;
using System.Text;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;

namespace Crypto
{
    public class SymmetricCipher
    {
        /// <summary>
        /// Mode matching ignores case because only the upper-cased form is compared. A null mode
        /// throws inside ToUpperText, and an unrecognised mode leaves result empty. Decrypt needs
        /// the same mode and password that Encrypt used, since "TY" changes the effective password.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string Encrypt(string text, string password, string mode)
        {
            string suffix = "WFBJ";
            string result = "";
            string upperMode = (string)ToUpperText(mode);
            if (IsEqualText(upperMode, "TY"))
            {
                result = EncryptDes(text, (string)ConcatText(password, suffix));
            }
            else if (IsEqualText(upperMode, "DES"))
            {
                result = EncryptDes(text, password);
            }
            else if (IsEqualText(upperMode, "RC2"))
            {
                result = EncryptRc2(text, password);
            }
            return result;
        }

        /// <summary>
        /// Mirrors Encrypt branch for branch. The plain == on "TY" compares exactly as IsEqualText
        /// does.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string Decrypt(string text, string password, string mode)
        {
            string suffix = "WFBJ";
            string result = "";
            string upperMode = (string)ToUpperText(mode);
            if (upperMode == "TY")
            {
                result = DecryptDes(text, (string)ConcatText(password, suffix));
            }
            else if (IsEqualText(upperMode, "DES"))
            {
                result = DecryptDes(text, password);
            }
            else if (IsEqualText(upperMode, "RC2"))
            {
                result = DecryptRc2(text, password);
            }
            return result;
        }

        /// <summary>
        /// The key is 16 characters of the derived text and the IV is 8. Hex digits and dashes
        /// encode as one byte each in ASCII-compatible encodings, which gives a 128-bit key and an
        /// IV matching RC2's 8-byte block. DeriveKey is called twice with the same password and
        /// returns the same text both times.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string EncryptRc2(string text, string password)
        {
            RC2CryptoServiceProvider provider = new RC2CryptoServiceProvider();
            SetKey(provider, GetBytes(GetDefaultEncoding(), SubstringText(DeriveKey(password), 10, 16)));
            SetIV(provider, ((Encoding)GetDefaultEncoding()).GetBytes(DeriveKey(password).Substring(2, 8)));
            ICryptoTransform transform = provider.CreateEncryptor((byte[])GetKey(provider), (byte[])GetIV(provider));
            byte[] input = (byte[])GetBytes(GetDefaultEncoding(), text);
            MemoryStream output = new MemoryStream();
            CryptoStream crypto = new CryptoStream(output, transform, CryptoStreamMode.Write);
            WriteBytes(crypto, input, 0, input.Length);
            // FlushFinalBlock pads and writes the last block. Without it, the final partial block
            // would be missing from output.
            FlushCryptoStream(crypto);
            CloseStream(crypto);
            return (string)ToBase64Text(ToByteArray(output));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string DecryptRc2(string text, string password)
        {
            RC2CryptoServiceProvider provider = new RC2CryptoServiceProvider();
            SetKey(provider, GetBytes(Encoding.Default, SubstringText(DeriveKey(password), 10, 16)));
            SetIV(provider, GetBytes(GetDefaultEncoding(), SubstringText(DeriveKey(password), 2, 8)));
            ICryptoTransform transform = (ICryptoTransform)CreateDecryptorWrapper(provider, provider.Key, GetIV(provider));
            // Invalid Base64 throws here, outside the try, so it propagates instead of producing
            // the error string.
            byte[] input = (byte[])FromBase64Text(text);
            MemoryStream output;
            try
            {
                output = new MemoryStream();
                CryptoStream crypto = new CryptoStream(output, transform, CryptoStreamMode.Write);
                WriteBytes(crypto, input, 0, input.Length);
                FlushCryptoStream(crypto);
                CloseStream(crypto);
            }
            catch
            {
                // Any failure while decrypting, such as bad padding from a wrong password or mode,
                // returns this fixed message instead of throwing. Callers cannot tell it apart
                // from a plaintext with the same content.
                return "解码错误";
            }
            return (string)DecodeBytes(GetDefaultEncoding(), ToByteArray(output));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string EncryptDes(string text, string password)
        {
            DESCryptoServiceProvider provider = new DESCryptoServiceProvider();
            // Suppose the derived text is h0-h1-h2-h3-h4-h5-..., where each hN is two hex digits.
            // Substring(10, 8) is then the second digit of h3 followed by "-h4-h5-". The IV,
            // Substring(2, 8), is "-h1-h2-" plus the first digit of h3. Each is 8 bytes, as DES
            // requires.
            SetKey(provider, GetBytes(GetDefaultEncoding(), DeriveKey(password).Substring(10, 8)));
            provider.IV = (byte[])GetBytes(GetDefaultEncoding(), SubstringText(DeriveKey(password), 2, 8));
            ICryptoTransform transform = provider.CreateEncryptor((byte[])GetKey(provider), provider.IV);
            byte[] input = (byte[])GetBytes(GetDefaultEncoding(), text);
            MemoryStream output = new MemoryStream();
            CryptoStream crypto = new CryptoStream(output, transform, CryptoStreamMode.Write);
            WriteBytes(crypto, input, 0, input.Length);
            FlushCryptoStream(crypto);
            CloseStream(crypto);
            return (string)ToBase64Text(ToByteArray(output));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string DecryptDes(string text, string password)
        {
            DESCryptoServiceProvider provider = new DESCryptoServiceProvider();
            SetKey(provider, GetBytes(GetDefaultEncoding(), DeriveKey(password).Substring(10, 8)));
            provider.IV = ((Encoding)GetDefaultEncoding()).GetBytes(DeriveKey(password).Substring(2, 8));
            ICryptoTransform transform = (ICryptoTransform)CreateDecryptorWrapper(provider, GetKey(provider), GetIV(provider));
            byte[] input = (byte[])FromBase64Text(text);
            MemoryStream output;
            try
            {
                output = new MemoryStream();
                CryptoStream crypto = new CryptoStream(output, transform, CryptoStreamMode.Write);
                WriteBytes(crypto, input, 0, input.Length);
                // Padding is checked and removed here, so a wrong key typically fails at this step
                // and is caught below.
                crypto.FlushFinalBlock();
                crypto.Close();
            }
            catch
            {
                return "解码错误";
            }
            // Decodes with the same default encoding used to encode the plaintext in EncryptDes.
            return (string)DecodeBytes(GetDefaultEncoding(), ToByteArray(output));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string DeriveKey(string password)
        {
            // The password is placed between two fixed strings before hashing, so the same
            // password always yields the same key and IV. A null password concatenates as empty.
            password = (string)ConcatThree("SALT_PREFIX_PLACEHOLDER", password, "SALT_SUFFIX_PLACEHOLDER");
            // The 16-byte MD5 digest becomes 47 characters of upper-case hex pairs joined by
            // dashes. The cipher methods index into that text, so it must keep this exact format.
            return (string)ToHexString(HashBytes(new MD5CryptoServiceProvider(), GetBytes(GetDefaultEncoding(), password)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ToUpperText(object value)
        {
            return ((String)value).ToUpper();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsEqualText(object left, object right)
        {
            return ((string)left == (string)right);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConcatText(object first, object second)
        {
            return String.Concat((string)first, (string)second);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetDefaultEncoding()
        {
            return Encoding.Default;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object SubstringText(object value, int start, int length)
        {
            return ((String)value).Substring(start, length);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetBytes(object encoding, object value)
        {
            return ((Encoding)encoding).GetBytes((string)value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetKey(object algorithm, object key)
        {
            ((SymmetricAlgorithm)algorithm).Key = (byte[])key;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetIV(object algorithm, object iv)
        {
            ((SymmetricAlgorithm)algorithm).IV = (byte[])iv;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetKey(object algorithm)
        {
            return ((SymmetricAlgorithm)algorithm).Key;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetIV(object algorithm)
        {
            return ((SymmetricAlgorithm)algorithm).IV;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void WriteBytes(object stream, object buffer, int offset, int count)
        {
            ((Stream)stream).Write((byte[])buffer, offset, count);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void FlushCryptoStream(object stream)
        {
            ((CryptoStream)stream).FlushFinalBlock();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CloseStream(object stream)
        {
            ((Stream)stream).Close();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ToByteArray(object stream)
        {
            // ToArray still works after the stream is closed. The cipher methods rely on this,
            // because closing the CryptoStream also closes the MemoryStream.
            return ((MemoryStream)stream).ToArray();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ToBase64Text(object bytes)
        {
            return Convert.ToBase64String((byte[])bytes);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object CreateDecryptorWrapper(object algorithm, object key, object iv)
        {
            return ((SymmetricAlgorithm)algorithm).CreateDecryptor((byte[])key, (byte[])iv);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object FromBase64Text(object text)
        {
            return Convert.FromBase64String((string)text);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object DecodeBytes(object encoding, object bytes)
        {
            return ((Encoding)encoding).GetString((byte[])bytes);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConcatThree(object first, object second, object third)
        {
            return String.Concat((string)first, (string)second, (string)third);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object HashBytes(object algorithm, object data)
        {
            return ((HashAlgorithm)algorithm).ComputeHash((byte[])data);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ToHexString(object bytes)
        {
            return BitConverter.ToString((byte[])bytes);
        }

    }

}
