/*
 * Holds a long Number; the three-argument constructor also passes a success flag and description
 * to LockableModel.
 */
namespace Json.Longs
{
    using Json.Core;

    public class LongNode : LockableModel
    {
        public long Number;

        public LongNode()
        {
        }

        public LongNode(bool succeeded, string description, long number)
            : base(succeeded, description)
        {
            Number = number;
        }
    }
}
