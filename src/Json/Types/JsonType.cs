namespace Json.Types
{
    /// <summary>
    /// The kind of a JSON tree node, as each node reports it through JsonTypeCode.
    /// </summary>
    public enum JsonType
    {
        Null,
        Boolean,
        Number,
        String,
        Array,
        Object
    }
}
