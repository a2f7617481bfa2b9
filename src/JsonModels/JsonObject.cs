using System;
using System.Collections.Generic;

namespace JsonModels
{
    [Serializable]
    public class JsonObject : Dictionary<string, ValueModel.IJsonValue>, ValueModel.IJsonObject, ValueModel.IJsonValue
    {
        /// <summary>
        /// Ordinal keys make lookups case-sensitive and culture-independent, so "Port" and "port"
        /// are separate members.
        /// </summary>
        public JsonObject() : base(StringComparer.Ordinal)
        {
        }

        public void AddDouble(string s, double ad)
        {
            // Add throws on a null key or a duplicate key, and the same holds for every typed
            // helper here.
            Add(s, new Json.Numbers.JsonDouble(ad));
        }

        public void AddBool(string s, bool ad)
        {
            Add(s, Json.Values.JsonBoolean.FromBool(ad));
        }

        public void AddSByte(string s, sbyte ad)
        {
            Add(s, new Json.Numbers.JsonDouble(ad));
        }

        public void AddByte(string s, byte ad)
        {
            Add(s, new Json.Numbers.JsonDouble(ad));
        }

        public void AddString(string s, string ad)
        {
            // Null and "" both map to the shared empty string value, so a string member is never a
            // null reference.
            if (string.IsNullOrEmpty(ad))
            {
                Add(s, Json.Values.JsonString.Empty);
                return;
            }
            Add(s, new Json.Values.JsonString(ad));
        }

        public void AddShort(string s, short ad)
        {
            Add(s, new Json.Numbers.JsonDouble(ad));
        }

        public void AddUShort(string s, ushort ad)
        {
            Add(s, new Json.Numbers.JsonDouble(ad));
        }

        public void AddInt(string s, int ad)
        {
            Add(s, new Json.Numbers.JsonDouble(ad));
        }

        public void AddUInt(string s, uint ad)
        {
            Add(s, new Json.Numbers.JsonDouble(ad));
        }

        public void AddLong(string s, long ad)
        {
            Add(s, new Json.Numbers.JsonDouble(ad));
        }

        public void AddULong(string s, ulong ad)
        {
            Add(s, new Json.Numbers.JsonDouble(ad));
        }

        public static implicit operator JsonObject(Json.Conversion.JsonNull s) => null;

        public void Write(Json.Writing.IJsonWriter s)
        {
            if (s == null) throw new ArgumentNullException("writer");
            s.WriteBeginObject();
            // Member order follows the dictionary's enumeration. It tracks insertion only while no
            // entry has been removed.
            foreach (KeyValuePair<string, ValueModel.IJsonValue> ae in this)
            {
                s.WriteName(ae.Key);
                // A member stored with a null value throws here, after the opening brace and
                // earlier members have already been written.
                ae.Value.Write(s);
            }
            s.WriteEndObject();
        }

        public Json.Types.JsonType JsonTypeCode
        {
            get => Json.Types.JsonType.Object;
        }
    }
}
