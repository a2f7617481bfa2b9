/*
 * Builds a JSON number node that holds the given double as is.
 */
using Json.Types;

namespace Json.Numbers
{
    public sealed partial class JsonDouble
    {
        public JsonDouble(double value)
            : base(JsonType.Number)
        {
            _value = value;
        }
    }
}
