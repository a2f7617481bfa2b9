/*
 * Encrypts and decrypts text and byte arrays with DES or RC2, deriving both key and IV from an MD5
 * hash of a key string. The string methods turn text into UTF-8 bytes, call the matching byte
 * method, and carry ciphertext as Base64, and decryption runs the same path in reverse. Each byte
 * method writes through a write-mode CryptoStream into a MemoryStream and reads the buffer back
 * after the final block is flushed. Decrypt methods report the outcome through Succeeded and
 * Description on a result node, while encrypt methods let exceptions reach the caller.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;

namespace Encryption
{
    public partial class TextCipher
    {
        /// <summary>
        /// Set to UTF-8 by the constructor and used for hashing the key, encoding plaintext and
        /// decoding results, so both ends of a round trip must use it.
        /// </summary>
        private Encoding encoding;

        /// <summary>
        /// Returns the MD5 of the key as 32 uppercase hex characters: BitConverter joins 16 byte
        /// pairs with hyphens (47 chars), and removing the hyphens leaves 32. The Substring windows
        /// in the cipher methods rely on this fixed length. A null key throws from GetBytes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string HashKey(string key) => (string)ReplaceText(ToHexString(new MD5CryptoServiceProvider().ComputeHash((byte[])GetBytes(encoding, key))), "-", "");

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string EncryptDes(string text, string key) {
            // Base64 of the ciphertext, for example 12 characters for one 8-byte block; DecryptDes
            // reverses both steps.
            return (string)ToBase64(EncryptDesBytes(encoding.GetBytes(text), key));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public byte[] EncryptDesBytes(byte[] data, string key) {
            string keyHash;
            DESCryptoServiceProvider provider;
            ICryptoTransform transform;
            //系统密钥
            keyHash = HashKey(key);
            provider = new DESCryptoServiceProvider();
            // Key and IV are the character codes of hex digits, not raw hash bytes: characters 10
            // to 17 give the key and 2 to 9 the IV. Each hex digit is one UTF-8 byte, so each
            // window yields exactly the 8 bytes DES needs.
            SetKey(provider, GetBytes(encoding, Substring(keyHash, 10, 8)));
            SetIV(provider, GetBytes(encoding, Substring(keyHash, 2, 8)));
            //DESCryptoServiceProvider
            transform = (ICryptoTransform)CreateEncryptor(provider, GetKey(provider), GetIV(provider));
            //Stream
            MemoryStream output = new MemoryStream();
            // Write mode encrypts as bytes are written and pushes the ciphertext into output.
            CryptoStream crypto = new CryptoStream(output, transform, CryptoStreamMode.Write);
            WriteBytes(crypto, data, 0, data.Length);
            //关闭保存
            FlushStream(crypto);
            // The final padded block is already written by FlushStream, so with the default
            // padding 5 input bytes give 8 output bytes, 8 give 16, and empty input gives one
            // 8-byte block. Close also closes output, but ToArray still returns a closed
            // MemoryStream's buffer.
            crypto.Close();
            //保存
            return (byte[])ToByteArray(output);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Json.Nodes.ObjectNode DecryptDesBytes(byte[] data, string key) {
            Json.Nodes.ObjectNode result;
            string keyHash;
            DESCryptoServiceProvider provider;
            ICryptoTransform transform;
            MemoryStream output;
            CryptoStream crypto;
            result = new Json.Nodes.ObjectNode();
            //系统密钥
            keyHash = HashKey(key);
            //DESCryptoServiceProvider
            provider = new DESCryptoServiceProvider();
            // Key and IV must come from the same hash windows as EncryptDesBytes, or decryption
            // yields garbage or fails on padding; the direct IV assignment below matches SetIV.
            SetKey(provider, GetBytes(encoding, Substring(keyHash, 10, 8)));
            provider.IV = (byte[])GetBytes(encoding, Substring(keyHash, 2, 8));
            transform = (ICryptoTransform)CreateDecryptor(provider, GetKey(provider), GetIV(provider));
            output = new MemoryStream();
            crypto = new CryptoStream(output, transform, CryptoStreamMode.Write);
            // A wrong key or damaged data typically throws during the final flush and is caught
            // here, leaving Succeeded not set to true and no Value. Errors before this try, such
            // as a null key, reach the caller.
            try {
                WriteBytes(crypto, data, 0, data.Length);
                FlushStream(crypto);
                crypto.Close();
                // Value holds the plaintext bytes as an object, which DecryptDes casts back to
                // byte[].
                result.Value = ToByteArray(output);
                result.Description = "解密成功";
                result.Succeeded = true;
            } catch {
                result.Description = "解密失败";
                return result;
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Json.Strings.StringNode DecryptDes(string text, string key) {
            Json.Strings.StringNode result = new Json.Strings.StringNode();
            Json.Nodes.ObjectNode decrypted;
            try {
                // Invalid Base64, null text or a null key throw inside this try and become a
                // failure result instead of an exception.
                decrypted = DecryptDesBytes((byte[])FromBase64(text), key);
            } catch {
                result.Description = "解密失败";
                return result;
            }
            result.Succeeded = decrypted.Succeeded;
            result.Description = decrypted.Description;
            // Text is filled only on success, decoded with the same UTF-8 encoding the encrypt
            // side used.
            if (result.Succeeded) {
                result.Text = (string)GetText(encoding, (byte[])decrypted.Value);
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string EncryptRc2(string text, string key) {
            return (string)ToBase64(EncryptRc2Bytes((byte[])GetBytes(encoding, text), key));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public byte[] EncryptRc2Bytes(byte[] data, string key) {
            string keyHash;
            RC2CryptoServiceProvider provider;
            ICryptoTransform transform;
            //系统密钥
            keyHash = HashKey(key);
            provider = new RC2CryptoServiceProvider();
            // RC2 takes 16 hex characters, indices 10 to 25, for a 16-byte key; the IV uses the
            // same 8-character window as DES, matching RC2's 8-byte block.
            SetKey(provider, GetBytes(encoding, Substring(keyHash, 10, 16)));
            SetIV(provider, GetBytes(encoding, Substring(keyHash, 2, 8)));
            //RC2CryptoServiceProvider
            transform = provider.CreateEncryptor((byte[])GetKey(provider), (byte[])GetIV(provider));
            //Stream
            MemoryStream output = new MemoryStream();
            CryptoStream crypto = new CryptoStream(output, transform, CryptoStreamMode.Write);
            WriteBytes(crypto, data, 0, data.Length);
            // The direct FlushFinalBlock call does what FlushStream does in the DES path, and
            // ToArray is read after Close for the same reason.
            crypto.FlushFinalBlock();
            crypto.Close();
            //保存
            return (byte[])ToByteArray(output);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Json.Nodes.ObjectNode DecryptRc2Bytes(byte[] data, string key) {
            Json.Nodes.ObjectNode result;
            string keyHash;
            RC2CryptoServiceProvider provider;
            ICryptoTransform transform;
            MemoryStream output;
            CryptoStream crypto;
            result = new Json.Nodes.ObjectNode();
            //系统密钥
            keyHash = HashKey(key);
            //RC2CryptoServiceProvider
            provider = new RC2CryptoServiceProvider();
            // Must mirror EncryptRc2Bytes, with the same 16-character key window and 8-character
            // IV window.
            provider.Key = (byte[])GetBytes(encoding, Substring(keyHash, 10, 16));
            SetIV(provider, GetBytes(encoding, Substring(keyHash, 2, 8)));
            transform = (ICryptoTransform)CreateDecryptor(provider, provider.Key, GetIV(provider));
            output = new MemoryStream();
            crypto = new CryptoStream(output, transform, CryptoStreamMode.Write);
            // Failure handling matches DecryptDesBytes: errors from writing or flushing give a
            // result whose Succeeded is not set to true.
            try {
                WriteBytes(crypto, data, 0, data.Length);
                crypto.FlushFinalBlock();
                CloseStream(crypto);
                result.Value = output.ToArray();
                result.Description = "解密成功";
                result.Succeeded = true;
            } catch {
                result.Description = "解密失败";
                return result;
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Json.Strings.StringNode DecryptRc2(string text, string key) {
            Json.Strings.StringNode result = new Json.Strings.StringNode();
            Json.Nodes.ObjectNode decrypted;
            try {
                // Bad Base64 or a null key becomes a failure result here, as in DecryptDes.
                decrypted = DecryptRc2Bytes((byte[])FromBase64(text), key);
            } catch {
                result.Description = "解密失败";
                return result;
            }
            result.Succeeded = decrypted.Succeeded;
            result.Description = decrypted.Description;
            if (result.Succeeded) {
                result.Text = (string)GetText(encoding, (byte[])decrypted.Value);
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TextCipher() {
            // Every instance uses UTF-8, so text encrypted by one instance decrypts with another
            // given the same key string.
            encoding = (Encoding)GetUtf8Encoding();
        }

        // Hidden program strings are handed back as given: this build carries no decoder for them.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string Decode(string s) => s;

        /// <summary>
        /// Returns its argument unchanged, like Decode above.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string Decrypt(string s) => s;

        /// <summary>
        /// The static helpers from here on cast their object arguments to the framework type and
        /// make one call, so an argument of the wrong type throws InvalidCastException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetBytes(object s, object ad) => ((Encoding)s).GetBytes((string)ad);

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ToHexString(object s) {
            return BitConverter.ToString((byte[])s);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ReplaceText(object s, object ad, object ae) => ((string)s).Replace((string)ad, (string)ae);

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ToBase64(object s) {
            return Convert.ToBase64String((byte[])s);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object Substring(object s, int ad, int ae) => ((string)s).Substring(ad, ae);

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetKey(object s, object ad) => ((SymmetricAlgorithm)s).Key = (byte[])ad;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetIV(object s, object ad) => ((SymmetricAlgorithm)s).IV = (byte[])ad;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetKey(object s) => ((SymmetricAlgorithm)s).Key;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetIV(object s) => ((SymmetricAlgorithm)s).IV;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object CreateEncryptor(object s, object ad, object ae) => ((SymmetricAlgorithm)s).CreateEncryptor((byte[])ad, (byte[])ae);

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void WriteBytes(object s, object ad, int ae, int af) => ((Stream)s).Write((byte[])ad, ae, af);

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void FlushStream(object s) => ((CryptoStream)s).FlushFinalBlock();

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ToByteArray(object s) => ((MemoryStream)s).ToArray();

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object CreateDecryptor(object s, object ad, object ae) => ((SymmetricAlgorithm)s).CreateDecryptor((byte[])ad, (byte[])ae);

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object FromBase64(object s) {
            return Convert.FromBase64String((string)s);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetText(object s, object ad) => ((Encoding)s).GetString((byte[])ad);

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CloseStream(object s) => ((Stream)s).Close();

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetUtf8Encoding() {
            return Encoding.UTF8;
        }
    }
}
