/*
 * Converts objects to XML strings with XmlSerializer, decoding the serialized bytes as UTF-8, and
 * parses such strings back. RoundTrip chains the two calls, so it returns a new object rebuilt
 * from the XML rather than the original.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace XmlSerialization
{
    public class XmlConverter
    {
        public object RoundTrip(Type type, object obj)
        {
            return DeserializeFromString(type, SerializeToString(type, obj));

        }

        public string SerializeToString(Type type, object obj)
        {
            MemoryStream stream = new MemoryStream();
            new XmlSerializer(type).Serialize(stream, obj);
            // The serializer writes bytes, so they are decoded into text here.
            string result = System.Text.Encoding.UTF8.GetString(stream.ToArray());
            stream.Close();
            return result;

        }


        public object DeserializeFromString(Type type, string xml)
        {
            // The string is encoded back to UTF-8 bytes for the serializer. The type must match
            // the XML, or Deserialize throws InvalidOperationException.
            MemoryStream stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(xml.ToCharArray()));
            object result = new XmlSerializer(type).Deserialize(stream);
            stream.Close();
            return result;

        }

    }
}
