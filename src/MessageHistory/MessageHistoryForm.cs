using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace MessageHistory
{
    /// <summary>
    /// Lists the recorded messages: the time and text of each entry.
    /// </summary>
    public class MessageHistoryForm : Form
    {
        private ListView lvMessages;

        public MessageHistoryForm()
        {
            lvMessages = new ListView();
            lvMessages.Dock = DockStyle.Fill;
            lvMessages.View = View.Details;
            lvMessages.FullRowSelect = true;
            lvMessages.Columns.Add("时间", 130);
            lvMessages.Columns.Add("内容", 300);
            Controls.Add(lvMessages);
            ClientSize = new Size(450, 200);
            Text = "消息记录";
        }

        public void AddMessages(List<string[]> messages)
        {
            foreach (string[] message in messages)
            {
                lvMessages.Items.Add(new ListViewItem(message));
            }
        }
    }
}
