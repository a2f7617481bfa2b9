/*
 * Shows recorded messages in a two-column details list, time first and then text.
 */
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
        private ColumnHeader chTime;
        private ColumnHeader chText;

        public MessageHistoryForm()
        {
            InitializeComponent();
        }

        public void AddMessages(List<string[]> messages)
        {
            foreach (string[] message in messages)
            {
                // An item built from a string array puts the first string in the first column and
                // the rest in the following columns, so each array should hold the time and then
                // the text.
                lvMessages.Items.Add(new ListViewItem(message));
            }
        }

        private void InitializeComponent()
        {
            lvMessages = new ListView();
            chTime = new ColumnHeader();
            chText = new ColumnHeader();
            SuspendLayout();

            lvMessages.Columns.AddRange(new ColumnHeader[]
            {
                chTime,
                chText
            });
            lvMessages.Dock = DockStyle.Fill;
            lvMessages.FullRowSelect = true;
            lvMessages.Location = new Point(0, 0);
            lvMessages.Name = "lvMessages";
            lvMessages.Size = new Size(450, 200);
            lvMessages.TabIndex = 0;
            lvMessages.View = View.Details;

            chTime.Text = "时间";
            chTime.Width = 130;

            chText.Text = "内容";
            chText.Width = 300;

            ClientSize = new Size(450, 200);
            Controls.Add(lvMessages);
            Name = "MessageHistoryForm";
            Text = "消息记录";
            ResumeLayout(false);
        }
    }
}
