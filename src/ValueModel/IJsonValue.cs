using Json.Types;
using Json.Writing;

namespace ValueModel
{
    /// <summary>
    /// A node of the JSON tree: it knows its kind and writes itself through a writer.
    /// </summary>
    public interface IJsonValue
    {
        void Write(IJsonWriter writer);

        JsonType JsonTypeCode { get; }
    }
}
