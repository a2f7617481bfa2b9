/*
 * Converts between text, byte arrays and Base64 strings; text is turned into bytes and back with
 * TextEncoding, and the byte side uses System.Convert.
 */
using System;
using System.Text;

namespace Base64Codec
{
    public class TextBase64Codec
    {
        /// <summary>
        /// This field is public and settable, and each text method reads it on every call, so a
        /// change after construction takes effect at once.
        /// </summary>
        public Encoding TextEncoding;

        public TextBase64Codec()
        {
            TextEncoding = Encoding.UTF8;
        }

        public TextBase64Codec(Encoding encoding)
        {
            TextEncoding = encoding;
        }

        public string TextToBase64(string text)
        {
            string result;
            var bytes = TextEncoding.GetBytes(text);
            try
            {
                result = ConvertToBase64(bytes);
            }
            catch
            {
                // If the Base64 conversion throws, the caller gets the input text back unchanged.
                result = text;
            }
            return result;
        }


        public string Base64ToText(string base64)
        {
            // Decoding is outside the try, so malformed Base64 still throws; only an error from
            // TextEncoding falls back to returning the input.
            byte[] bytes = Convert.FromBase64String(base64);
            try
            {
                return TextEncoding.GetString(bytes);
            }
            catch
            {
                return base64;
            }
        }

        public string BytesToBase64(byte[] bytes)
        {
            return Convert.ToBase64String(bytes);
        }

        public byte[] Base64ToBytes(string base64)
        {
            return Convert.FromBase64String(base64);
        }

        static string ConvertToBase64(byte[] byteArrayIn)
        {
            return Convert.ToBase64String(byteArrayIn);
        }

    }
}
