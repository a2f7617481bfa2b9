/*
 * Writes a CookieContainer to a file or to a Base64 string with BinaryFormatter, and reads it
 * back. Only the two load paths attach CookieTypeBinder, which checks each type name in the stream
 * before the formatter builds it. Text from SerializeToString goes back through
 * DeserializeFromString, and a file from SaveToFile goes back through LoadFromFile.
 */
using System;
using System.Collections.Generic;
namespace CookieSerialization
{
    public class CookieFileStore
    {
        private sealed class CookieTypeBinder : System.Runtime.Serialization.SerializationBinder
        {
            public override Type BindToType(String assemblyName, String typeName)
            {
                // Returning null lets the formatter resolve the named type in its usual way. Any
                // name outside the list stops deserialization with a SerializationException. The
                // prefix checks also admit longer names, such as System.Net.CookieContainer and
                // System.Net.CookieCollection under System.Net.Cookie.
                if (typeName == "System.Uri" || typeName == "System.String" || typeName == "System.DateTime"
                    || typeName == "System.Object" || typeName == "System.Collections.Comparer" || typeName == "System.Globalization.CompareInfo"
                    || typeName == "System.Int32" || typeName == "System.Boolean"
                    || typeName.StartsWith("System.Net.Cookie", StringComparison.Ordinal)
                    || typeName.StartsWith("System.Net.PathList", StringComparison.Ordinal)
                    || typeName.StartsWith("System.Collections.Hashtable", StringComparison.Ordinal)
                    || typeName.StartsWith("System.Collections.SortedList", StringComparison.Ordinal)
                    || typeName.StartsWith("System.Collections.ArrayList", StringComparison.Ordinal))
                    return null;
                throw new System.Runtime.Serialization.SerializationException("Type not allowed: " + typeName);
            }
        }
        public void SaveToFile(System.Net.CookieContainer cookies, String path)
        {
            System.IO.FileStream fs;
            fs = new System.IO.FileStream(path, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite);
            new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(fs, cookies);
            fs.Close();
        }
        public System.Net.CookieContainer LoadFromFile(String path)
        {
            // A missing file gives null rather than an exception, so callers must check the result
            // before use.
            if (!System.IO.File.Exists(path)) return null;
            System.IO.FileStream fs = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            try
            {
                // The cast throws InvalidCastException if the root object in the stream is not a
                // CookieContainer. The finally block closes the file in either case.
                return (System.Net.CookieContainer)new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter() { Binder = new CookieTypeBinder() }.Deserialize(fs);
            }
            finally
            {
                fs.Close();
            }
        }

        public String SerializeToString(System.Net.CookieContainer cookies) { System.IO.MemoryStream ms = new System.IO.MemoryStream(); new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(ms, cookies); String text = Convert.ToBase64String(ms.ToArray()); ms.Close(); return text; }
        /// <summary>
        /// Convert.FromBase64String throws FormatException on text that is not valid Base64, before
        /// any deserialization starts. Uses the same binder as LoadFromFile.
        /// </summary>
        public System.Net.CookieContainer DeserializeFromString(String str) { System.IO.MemoryStream ms = new System.IO.MemoryStream(Convert.FromBase64String(str)); System.Net.CookieContainer cookies = (System.Net.CookieContainer)new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter() { Binder = new CookieTypeBinder() }.Deserialize(ms); ms.Close(); return cookies; }
    }
}
