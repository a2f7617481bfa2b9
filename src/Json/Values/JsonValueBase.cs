#region Using

using System;
using Json.Types;
using Json.Writing;

#endregion

namespace Json.Values
{
    /// <summary>
    /// Base class for any data structure stored in the
    /// JSON object model
    /// </summary>
    [Serializable]
    public abstract class JsonValueBase : ValueModel.IJsonValue
    {
        private readonly JsonType _jsonTypeCode;

        protected JsonValueBase(JsonType jsonTypeCode)
        {
            this._jsonTypeCode = jsonTypeCode;
        }

        public abstract void Write(IJsonWriter writer);

        /// <summary>
        /// Read-only; set once by the derived constructor.
        /// </summary>
        public JsonType JsonTypeCode
        {
            get
            {
                return this._jsonTypeCode;
            }
        }
    }
}
