using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;

namespace Encryption
{
    public partial class TextCipher
    {
        private Encoding encoding;

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string HashKey(string s) => (string)ReplaceText(ToHexString(new MD5CryptoServiceProvider().ComputeHash((byte[])GetBytes(encoding, s))), "-", "");

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string EncryptDes(string s, string ad) {
            byte[] ae = encoding.GetBytes(s);
            return (string)ToBase64(EncryptDesBytes(ae, ad));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public byte[] EncryptDesBytes(byte[] s, string ad) {
            string ae;
            DESCryptoServiceProvider af;
            ICryptoTransform ag;
            //系统密钥
            ae = HashKey(ad);
            af = new DESCryptoServiceProvider();
            SetKey(af, GetBytes(encoding, Substring(ae, 10, 8)));
            SetIV(af, GetBytes(encoding, Substring(ae, 2, 8)));
            //DESCryptoServiceProvider
            ag = (ICryptoTransform)CreateEncryptor(af, GetKey(af), GetIV(af));
            //Stream
            MemoryStream ak = new MemoryStream();
            CryptoStream al = new CryptoStream(ak, ag, CryptoStreamMode.Write);
            WriteBytes(al, s, 0, s.Length);
            //关闭保存
            FlushStream(al);
            al.Close();
            //保存
            return (byte[])ToByteArray(ak);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Json.Nodes.ObjectNode DecryptDesBytes(byte[] s, string ad) {
            Json.Nodes.ObjectNode ae;
            string af;
            DESCryptoServiceProvider ag;
            ICryptoTransform ah;
            MemoryStream ai;
            CryptoStream aj;
            ae = new Json.Nodes.ObjectNode();
            //系统密钥
            af = HashKey(ad);
            //DESCryptoServiceProvider
            ag = new DESCryptoServiceProvider();
            SetKey(ag, GetBytes(encoding, Substring(af, 10, 8)));
            ag.IV = (byte[])GetBytes(encoding, Substring(af, 2, 8));
            ah = (ICryptoTransform)CreateDecryptor(ag, GetKey(ag), GetIV(ag));
            ai = new MemoryStream();
            aj = new CryptoStream(ai, ah, CryptoStreamMode.Write);
            try {
                WriteBytes(aj, s, 0, s.Length);
                FlushStream(aj);
                aj.Close();
                ae.Value = ToByteArray(ai);
                ae.Description = "解密成功";
                ae.IsLocked = true;
            } catch {
                ae.Description = "解密失败";
                return ae;
            }
            return ae;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Json.Strings.StringNode DecryptDes(string s, string ad) {
            Json.Strings.StringNode ae = new Json.Strings.StringNode();
            Json.Nodes.ObjectNode af;
            try {
                af = DecryptDesBytes((byte[])FromBase64(s), ad);
            } catch {
                ae.Description = "解密失败";
                return ae;
            }
            ae.IsLocked = af.IsLocked;
            ae.Description = af.Description;
            if (ae.IsLocked) {
                ae.Text = (string)GetText(encoding, (byte[])af.Value);
            }
            return ae;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string EncryptRc2(string s, string ad) {
            byte[] ae = (byte[])GetBytes(encoding, s);
            return (string)ToBase64(EncryptRc2Bytes(ae, ad));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public byte[] EncryptRc2Bytes(byte[] s, string ad) {
            string ae;
            RC2CryptoServiceProvider af;
            ICryptoTransform ag;
            //系统密钥
            ae = HashKey(ad);
            af = new RC2CryptoServiceProvider();
            SetKey(af, GetBytes(encoding, Substring(ae, 10, 16)));
            SetIV(af, GetBytes(encoding, Substring(ae, 2, 8)));
            //RC2CryptoServiceProvider
            ag = af.CreateEncryptor((byte[])GetKey(af), (byte[])GetIV(af));
            //Stream
            MemoryStream ak = new MemoryStream();
            CryptoStream al = new CryptoStream(ak, ag, CryptoStreamMode.Write);
            WriteBytes(al, s, 0, s.Length);
            al.FlushFinalBlock();
            al.Close();
            //保存
            return (byte[])ToByteArray(ak);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Json.Nodes.ObjectNode DecryptRc2Bytes(byte[] s, string ad) {
            Json.Nodes.ObjectNode ae;
            string af;
            RC2CryptoServiceProvider ag;
            ICryptoTransform ah;
            MemoryStream ai;
            CryptoStream aj;
            ae = new Json.Nodes.ObjectNode();
            //系统密钥
            af = HashKey(ad);
            //RC2CryptoServiceProvider
            ag = new RC2CryptoServiceProvider();
            ag.Key = (byte[])GetBytes(encoding, Substring(af, 10, 16));
            SetIV(ag, GetBytes(encoding, Substring(af, 2, 8)));
            ah = (ICryptoTransform)CreateDecryptor(ag, ag.Key, GetIV(ag));
            ai = new MemoryStream();
            aj = new CryptoStream(ai, ah, CryptoStreamMode.Write);
            try {
                WriteBytes(aj, s, 0, s.Length);
                aj.FlushFinalBlock();
                CloseStream(aj);
                ae.Value = ai.ToArray();
                ae.Description = "解密成功";
                ae.IsLocked = true;
            } catch {
                ae.Description = "解密失败";
                return ae;
            }
            return ae;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Json.Strings.StringNode DecryptRc2(string s, string ad) {
            Json.Strings.StringNode ae = new Json.Strings.StringNode();
            Json.Nodes.ObjectNode af;
            try {
                af = DecryptRc2Bytes((byte[])FromBase64(s), ad);
            } catch {
                ae.Description = "解密失败";
                return ae;
            }
            ae.IsLocked = af.IsLocked;
            ae.Description = af.Description;
            if (ae.IsLocked) {
                ae.Text = (string)GetText(encoding, (byte[])af.Value);
            }
            return ae;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TextCipher() {
            encoding = (Encoding)GetUtf8Encoding();
        }

        // Hidden program strings are handed back as given: this build carries no decoder for them.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string Decode(string s) => s;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string Decrypt(string s) => s;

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
