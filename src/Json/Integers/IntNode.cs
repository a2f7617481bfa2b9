namespace Json.Integers
{
    using Json.Core;

    /// <summary>
    /// Holds a 32-bit number; the parameterless constructor leaves Number at zero.
    /// </summary>
    public class IntNode : LockableModel
    {
        public int Number;

        public IntNode()
        {
        }

        public IntNode(bool isLocked, string name, int number)
            : base(isLocked, name)
        {
            Number = number;
        }
    }
}
