/*
 * Holds an untyped object Value; the three-argument constructor also passes a success flag and
 * description to LockableModel.
 */
namespace Json.Nodes
{
    using Json.Core;

    public class ObjectNode : LockableModel
    {
        public object Value;

        /// <summary>
        /// Leaves Value null.
        /// </summary>
        public ObjectNode()
        {
        }

        public ObjectNode(bool succeeded, string description, object value)
            : base(succeeded, description)
        {
            Value = value;
        }
    }
}
