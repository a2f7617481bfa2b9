/*
 * Wraps a JSON true or false in one of two cached instances, True and False, which FromBool and
 * the implicit bool conversion hand out instead of allocating. The == and != operators, the Equals
 * overloads and the explicit bool cast route through small internal helpers. These cast their
 * object arguments back to JsonBoolean and end in CompareValues, which checks references first and
 * then the wrapped bool. Write emits the same true or false text that ToString returns.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Json.Values
{
    [Serializable]
    [DebuggerDisplay("{_value}")]
    public sealed class JsonBoolean : Json.Values.JsonValueBase, ValueModel.IJsonBoolean, ValueModel.IJsonValue, IEquatable<ValueModel.IJsonBoolean>, IEquatable<bool>
    {
        private readonly bool _value;
        public static readonly JsonBoolean False = new JsonBoolean(false);

        public static readonly JsonBoolean True = new JsonBoolean(true);

        /// <summary>
        /// The constructor is private, so code outside the class gets instances only through
        /// FromBool or the bool conversion.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private JsonBoolean(bool value)
            : base(Json.Types.JsonType.Boolean)
        {
            _value = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Equals(ValueModel.IJsonBoolean other)
        {
            if (other != null)
                return Value == GetInterfaceValue(other);
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool EqualsJsonBoolean(JsonBoolean other)
        {
            // Passing other through IsNotSameReference works as a null check. Its != operator
            // reaches CompareValues, which, with null on the right, reports equal only when other
            // is also null. For example, other = True gives CompareValues(True, null) = false, so
            // the test passes and the values are compared.
            if (IsNotSameReference(other, null))
                return Value == GetValue(other);
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Equals(bool other) => Value == other;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            // The runtime types must match exactly, so the cast below cannot throw; a null obj has
            // already been rejected.
            if (IsDifferentType(obj.GetType(), GetTypeOf(this)))
                return false;
            return EqualsJsonBoolean((JsonBoolean)obj);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CompareValues(JsonBoolean left, JsonBoolean right)
        {
            // Copying to object makes the == below a reference comparison, so it does not recurse
            // into the overloaded operator.
            object leftObject = left, rightObject = right;
            if (leftObject == rightObject)
                return true;
            if (leftObject == null || rightObject == null)
                return false;
            return left.Value == GetValue(right);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static JsonBoolean FromBool(bool value)
        {
            if (!value) return False;
            return True;
        }

        /// <summary>
        /// This agrees with Equals, which compares only Value, so equal instances hash alike.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHashCode() => Value.GetHashCode();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool operator ==(JsonBoolean left, JsonBoolean right) => EqualsOperator(left, right);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static explicit operator bool(JsonBoolean value)
        {
            // EqualsObjects uses the overloaded ==, which is true against null only when value
            // itself is null. For example, False == null gives false, so False converts to false
            // instead of throwing.
            if (EqualsObjects(value, null))
                throw new ArgumentNullException();
            return GetValue(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static implicit operator JsonBoolean(Json.Conversion.JsonNull value) => null;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static implicit operator JsonBoolean(bool value) => (JsonBoolean)BoxBool(value);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool operator !=(JsonBoolean left, JsonBoolean right) => !EqualsOperator(left, right);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString()
        {
            if (!Value)
                return "false";
            return "true";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Write(Json.Writing.IJsonWriter writer)
        {
            if (writer == null) throw new ArgumentNullException("writer");
            WriteString(writer, ToString());
        }

        public bool Value
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => _value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool GetInterfaceValue(object value) => ((ValueModel.IJsonBoolean)value).Value;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsNotSameReference(object left, object right)
        {
            // Both casts target JsonBoolean so that the overloaded != applies, not plain reference
            // inequality.
            return (JsonBoolean)left != (JsonBoolean)right;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool GetValue(object value) => ((JsonBoolean)value).Value;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Type GetTypeOf(object value) => value.GetType();

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsDifferentType(Type left, Type right)
        {
            return left != right;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool EqualsOperator(object left, object right)
        {
            // Both arguments are cast so that CompareValues does the work; a non-JsonBoolean
            // argument would throw InvalidCastException here.
            return CompareValues((JsonBoolean)left, (JsonBoolean)right);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool EqualsObjects(object left, object right)
        {
            return (JsonBoolean)left == (JsonBoolean)right;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object BoxBool(bool value)
        {
            return FromBool(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void WriteString(object writer, object text) => ((Json.Writing.IJsonWriter)writer).WriteValue((string)text);
    }
}
