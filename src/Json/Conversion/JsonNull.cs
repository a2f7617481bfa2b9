/*
 * Represents the JSON null literal as a single shared object: the private constructor leaves
 * Instance as the only one built in code, and formatter deserialization is redirected to it. Every
 * non-null JsonNull or IJsonNull counts as equal, and Write emits the text null through the
 * writer.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Json.Conversion
{
    [Serializable]
    [DebuggerDisplay("JsonNull")]
    public sealed class JsonNull : Json.Values.JsonValueBase, ValueModel.IJsonNull, ValueModel.IJsonValue, IEquatable<ValueModel.IJsonNull>, IObjectReference
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private JsonNull() : base(Json.Types.JsonType.Null)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Equals(ValueModel.IJsonNull other) => other != null;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool EqualsJsonNull(JsonNull other) => other != null;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            // An exact type match is required; the class is sealed, so any object passing it is a
            // JsonNull and the cast cannot fail.
            if (obj.GetType() != GetType())
                return false;
            return EqualsJsonNull((JsonNull)obj);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHashCode() => 910256463;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T AsNonNull<T>(ValueModel.IJsonValue value) where T : ValueModel.IJsonValue
        {
            // Both a missing value and one whose type code is Null give default(T). Any other
            // value is cast to T, which throws InvalidCastException if it is not a T.
            if (value != null && value.JsonTypeCode != Json.Types.JsonType.Null)
                return (T)(object)value;
            return default(T);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SecurityPermissionAttribute(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        object IObjectReference.GetRealObject(StreamingContext context) => Instance;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString() => "null";

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Write(Json.Writing.IJsonWriter writer)
        {
            if (writer == null) throw new ArgumentNullException("writer");
            WriteNullValue(writer, "null");
        }

        public static readonly JsonNull Instance = new JsonNull();

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void WriteNullValue(object writer, object text) => ((Json.Writing.IJsonWriter)writer).WriteValue((string)text);
    }
}
