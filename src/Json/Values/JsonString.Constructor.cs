using Json.Types;

namespace Json.Values
{
    public sealed partial class JsonString
    {
        /// <summary>
        /// Every other way to make a JsonString (Empty, the string conversion) comes here.
        /// </summary>
        public JsonString(string value)
            : base(JsonType.String)
        {
            this._value = value;
        }
    }
}
