/*
 * Holds a JSON object as a dictionary from member name to value. Helpers wrap CLR primitives in
 * value objects, and Write emits the members between begin-object and end-object markers. Every
 * numeric helper stores a JsonDouble, so all numbers share one representation. Names compare
 * ordinally, and adding a name that is already present fails as Dictionary.Add does.
 */
using System;
using System.Collections.Generic;

namespace JsonModels
{
    [Serializable]
    public class JsonObject : Dictionary<string, ValueModel.IJsonValue>, ValueModel.IJsonObject, ValueModel.IJsonValue
    {
        /// <summary>
        /// Ordinal comparison is case-sensitive and ignores culture, so "id" and "Id" are separate
        /// members.
        /// </summary>
        public JsonObject() : base(StringComparer.Ordinal)
        {
        }

        public void AddDouble(string name, double value)
        {
            // Dictionary.Add throws on a duplicate or null name, so each helper can only insert
            // new members.
            Add(name, new Json.Numbers.JsonDouble(value));
        }

        public void AddBool(string name, bool value)
        {
            Add(name, Json.Values.JsonBoolean.FromBool(value));
        }

        public void AddSByte(string name, sbyte value)
        {
            Add(name, new Json.Numbers.JsonDouble(value));
        }

        public void AddByte(string name, byte value)
        {
            Add(name, new Json.Numbers.JsonDouble(value));
        }

        public void AddString(string name, string value)
        {
            // Null and empty input both map to the shared JsonString.Empty, so null is never
            // stored as a null reference here.
            if (string.IsNullOrEmpty(value))
            {
                Add(name, Json.Values.JsonString.Empty);
                return;
            }
            Add(name, new Json.Values.JsonString(value));
        }

        public void AddShort(string name, short value)
        {
            Add(name, new Json.Numbers.JsonDouble(value));
        }

        public void AddUShort(string name, ushort value)
        {
            Add(name, new Json.Numbers.JsonDouble(value));
        }

        public void AddInt(string name, int value)
        {
            Add(name, new Json.Numbers.JsonDouble(value));
        }

        public void AddUInt(string name, uint value)
        {
            Add(name, new Json.Numbers.JsonDouble(value));
        }

        public void AddLong(string name, long value)
        {
            Add(name, new Json.Numbers.JsonDouble(value));
        }

        public void AddULong(string name, ulong value)
        {
            // Large ulong values round when widened to double, just as they do in JsonDouble.
            Add(name, new Json.Numbers.JsonDouble(value));
        }

        public static implicit operator JsonObject(Json.Conversion.JsonNull value) => null;

        public void Write(Json.Writing.IJsonWriter writer)
        {
            if (writer == null) throw new ArgumentNullException("writer");
            writer.WriteBeginObject();
            // Members are written in the dictionary's enumeration order, each name followed by its
            // value's own Write output.
            foreach (KeyValuePair<string, ValueModel.IJsonValue> member in this)
            {
                writer.WriteName(member.Key);
                member.Value.Write(writer);
            }
            writer.WriteEndObject();
        }

        public Json.Types.JsonType JsonTypeCode
        {
            // A constant, so every instance reports Object.
            get => Json.Types.JsonType.Object;
        }
    }
}
