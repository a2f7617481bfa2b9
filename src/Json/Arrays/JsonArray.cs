namespace Json.Arrays
{
    using System;
    using System.Collections.ObjectModel;
    using Json.Types;
    using Json.Writing;
    using Json.Values;
    using Json.Numbers;
    using Json.Conversion;
    using ValueModel;

    /// <summary>
    /// Every item added, inserted or replaced passes ValidateItem, so the collection never holds
    /// null.
    /// </summary>
    [Serializable]
    public class JsonArray : Collection<IJsonValue>, IJsonContainer, IJsonValue
    {
        #region Methods

        /// <summary>
        /// Booleans go through a shared factory instead of a new node.
        /// </summary>
        public void AddBoolean(bool value)
        {
            Add(JsonBoolean.FromBool(value));
        }

        public void AddByte(byte value)
        {
            // All numeric kinds are stored as JsonDouble, so they are written as doubles.
            Add(new JsonDouble(value));
        }

        public void AddDouble(double value)
        {
            Add(new JsonDouble(value));
        }

        public void AddShort(short value)
        {
            Add(new JsonDouble(value));
        }

        public void AddInt(int value)
        {
            Add(new JsonDouble(value));
        }

        public void AddLong(long value)
        {
            // Longs beyond 2^53 in size lose precision when widened to double, e.g.
            // 9007199254740993 becomes 9007199254740992.
            Add(new JsonDouble(value));
        }

        public void AddSByte(sbyte value)
        {
            Add(new JsonDouble(value));
        }

        public void AddString(string value)
        {
            // Null and empty strings both become JsonString.Empty, so a null string is written as
            // an empty string, not as JSON null.
            if (string.IsNullOrEmpty(value))
            {
                Add(JsonString.Empty);
                return;
            }

            Add(new JsonString(value));
        }

        public void AddUShort(ushort value)
        {
            Add(new JsonDouble(value));
        }

        public void AddUInt(uint value)
        {
            Add(new JsonDouble(value));
        }

        public void AddULong(ulong value)
        {
            Add(new JsonDouble(value));
        }

        /// <summary>
        /// Inserts an item to the <see cref="T:System.Collections.ObjectModel.Collection`1"/> at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which item should be inserted.</param>
        /// <param name="item">The object to insert.</param>
        /// <exception cref="T:System.ArgumentNullException">item is null.</exception>
        /// <exception cref="T:System.ArgumentOutOfRangeException">index is less than zero.-or-index is greater than <see cref="P:System.Collections.ObjectModel.Collection`1.Count"/>.</exception>
        protected sealed override void InsertItem(int index, IJsonValue item)
        {
            // Validation runs before the base insert so a rejected item leaves the collection
            // unchanged.
            ValidateItem(item);

            base.InsertItem(index, item);
        }

        /// <summary>
        /// Converting a JsonNull to JsonArray always yields a null reference, not an empty array.
        /// </summary>
        public static implicit operator JsonArray(JsonNull source)
        {
            return null;
        }

        /// <summary>
        /// Replaces the item at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the item to be replaced.</param>
        /// <param name="item">The new item.</param>
        /// <exception cref="T:System.ArgumentNullException">item is null.</exception>
        /// <exception cref="T:System.ArgumentOutOfRangeException">index is less than zero.-or-index is greater than <see cref="P:System.Collections.ObjectModel.Collection`1.Count"/>.</exception>
        protected sealed override void SetItem(int index, IJsonValue item)
        {
            // Replacing an item goes through the same check as inserting, so indexer assignment
            // cannot store null.
            ValidateItem(item);

            base.SetItem(index, item);
        }

        /// <summary>
        /// Validates the item.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <exception cref="System.ArgumentNullException">item</exception>
        protected virtual void ValidateItem(IJsonValue item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
        }

        public void Write(IJsonWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            // Items are written in collection order between the begin and end markers; an empty
            // array writes only the two markers.
            writer.WriteBeginArray();

            foreach (var item in this)
            {
                item.Write(writer);
            }

            writer.WriteEndArray();
        }
        #endregion

        #region Properties

        public JsonType JsonTypeCode => JsonType.Array;

        public JsonArray()
        {
        }

        #endregion
    }
}
