using Json.Types;

namespace Json.Numbers
{
    public sealed partial class JsonDouble
    {
        public JsonDouble(double s)
            : base(JsonType.Number)
        {
            _value = s;
        }
    }
}
