using System.IO;

namespace Responses
{
    /// <summary>
    /// Reads a reply text of the site service; IsValid tells whether it is the service's AS reply.
    /// </summary>
    internal class ResponseReader
    {
        private readonly string reply;

        private readonly StringReader reader;

        internal ResponseReader(string reply)
        {
            this.reply = reply ?? "";
            reader = new StringReader(this.reply);
        }

        internal bool IsValid()
        {
            return reply.Split('|')[0] == "AS";
        }

        internal void Close()
        {
            reader.Close();
        }
    }
}
