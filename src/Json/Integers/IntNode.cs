/*
 * Holds an int Number; the three-argument constructor also passes a success flag and description
 * to LockableModel.
 */
namespace Json.Integers
{
    using Json.Core;

    public class IntNode : LockableModel
    {
        public int Number;

        public IntNode()
        {
        }

        public IntNode(bool succeeded, string description, int number)
            : base(succeeded, description)
        {
            Number = number;
        }
    }
}
