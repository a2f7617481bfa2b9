using System;
using System.Text;

namespace Base64Codec
{
    public class TextBase64Codec
    {
        public Encoding TextEncoding;

        public TextBase64Codec()
        {
            TextEncoding = Encoding.UTF8;
        }

        public TextBase64Codec(Encoding s)
        {
            TextEncoding = s;
        }

        public string DecodeText(string s)
        {
            string ad;
            // Produces the Base64 form of the text's bytes under TextEncoding; if the conversion
            // throws, the input comes back unchanged.
            var ae = TextEncoding.GetBytes(s);
            try
            {
                ad = ConvertToBase64(ae);
            }
            catch
            {
                ad = s;
            }
            return ad;
        }


        public string EncodeText(string s)
        {
            // FromBase64String runs outside the try, so malformed Base64 throws to the caller
            // rather than returning the input.
            byte[] ae = Convert.FromBase64String(s);
            try
            {
                // Reads the decoded bytes back as text using the same TextEncoding, so both
                // directions must share one encoding.
                return TextEncoding.GetString(ae);
            }
            catch
            {
                return s;
            }
        }

        public string BytesToBase64(byte[] s)
        {
            return Convert.ToBase64String(s);
        }

        public byte[] Base64ToBytes(string s)
        {
            return Convert.FromBase64String(s);
        }

        static string ConvertToBase64(byte[] byteArrayIn)
        {
            return Convert.ToBase64String(byteArrayIn);
        }

    }
}
