/*
 * Holds a Text string that starts empty rather than null.
 */
namespace Json.Strings
{
    using Json.Core;

    public class StringNode : LockableModel
    {
        public string Text = "";

        public StringNode()
        {
        }
    }
}
