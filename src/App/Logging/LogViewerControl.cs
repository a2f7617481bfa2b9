/*
 * Shows timestamped log messages in a details-view ListView, one row per message with an icon, a
 * time column and a text column. Every AddLog overload funnels into AddLogItem, which trims the
 * oldest rows, fills in defaults and scrolls to the new row. GetLogText flattens the rows into
 * text, which the context-menu handlers copy to the clipboard or write to a file picked in the
 * save dialog. ClearLogList empties the list, marshalling onto the control's thread when called
 * from another thread.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
namespace App.Logging
{
    // -> 显示日志内容
    public partial class LogViewerControl : UserControl
    {
        // -> 设置日志存储
        public int MaxItems;
        public int TrimCount;
        public LogViewerControl()
        {
            InitializeComponent();
        }
        public void AddLog(string message) => AddLogItem(message, null, null, null);
        public void AddLog(string message, string imageKey) => AddLogItem(message, imageKey, null, null);
        public void AddLog(string message, string imageKey, object foreColor) => AddLogItem(message, imageKey, foreColor, null);
        /// <summary>
        /// A null imageKey becomes "a1" and a null foreColor becomes DimGray, while a null
        /// backColor keeps the list's default. The colors are typed object so that null can mean
        /// "not given", and any non-null value must be a Color or the cast throws.
        /// </summary>
        public void AddLogItem(string message, string imageKey, object foreColor, object backColor)
        {
            // -> 日志词条
            ListViewItem item;
            ListViewItem.ListViewSubItem timeItem, textItem;
            // Trimming runs before the add, so the list can hold MaxItems + 1 rows. With MaxItems
            // 100 and TrimCount 20, the add after reaching 101 rows removes 20 rows and leaves 82.
            TrimLogItems();
            if (imageKey == null)
            {
                imageKey = "a1";
            }
            if (foreColor == null)
            {
                foreColor = Color.DimGray;
            }
            item = new ListViewItem();
            timeItem = new ListViewItem.ListViewSubItem(item, DateTime.Now.ToString("M-d HH:mm:ss"));
            textItem = new ListViewItem.ListViewSubItem(item, message);
            item.ImageKey = imageKey;
            item.ForeColor = (Color)foreColor;
            if (backColor != null)
            {
                item.BackColor = (Color)backColor;
            }
            // The item's own empty text fills sub-item 0, the icon column, so the time lands at
            // index 1 and the message at index 2, which GetLogText relies on.
            item.SubItems.Add(timeItem);
            item.SubItems.Add(textItem);
            ctlLogBox.Items.Add(item);
            item.EnsureVisible();
        }
        private void TrimLogItems()
        {
            if (ctlLogBox.Items.Count > MaxItems)
            {
                for (int i = 0; i < TrimCount; i++)
                {
                    // Index 0 is always the oldest row because new rows are appended at the end.
                    ctlLogBox.Items.RemoveAt(0);
                }
            }
        }
        private void ctlLogBox_SelectedIndexChanged(object sender, EventArgs e)
        {
        }
        private void ctlLogBox_Resize(object sender, EventArgs e)
        {
            // Gives the message column the width left over after the icon and time columns, minus
            // a 25-pixel margin; a 245-pixel list gives 245 - 124 - 25 = 96.
            logValue.Width = ctlLogBox.Width - (logIcon.Width + logTime.Width) - 25;
        }
        private void cmsLogClear_Click(object sender, EventArgs e)
        {
            this.ClearLogList();
        }

        public string GetLogText()
        {
            string text = "";
            int count, i;
            count = ctlLogBox.Items.Count;
            for (i = 0; i < count; i++)
            {
                // Each row becomes "time<TAB>message" followed by CRLF. An empty list yields "",
                // which both menu handlers treat as nothing to save.
                text += ctlLogBox.Items[i].SubItems[1].Text + "\t" + ctlLogBox.Items[i].SubItems[2].Text + "\r\n";
            }
            return text;
        }
        // -> 保存到剪切板
        private void cmsLogCopy_Click(object sender, EventArgs e)
        {
            // -> 遍历日志
            string text = GetLogText();
            if (text == "")
            {
                MessageBox.Show("当前没有任何日志内容可以被保存...");
            }
            else 
            {
                Clipboard.SetText(text);
                MessageBox.Show("当前日志内容已经被保存到剪切板中...");
            }
        }
        private void cmsLogSave_Click(object sender, EventArgs e)
        {
            if (GetLogText() == "")
            {
                MessageBox.Show("当前没有任何日志内容可以被保存...");
            }
            else
            {
                // Cancel returns without writing. The text is rebuilt after the dialog closes, so
                // it includes rows added while the dialog was open.
                if (sfdLogExport.ShowDialog() == DialogResult.Cancel) return;
                File.WriteAllText(sfdLogExport.FileName, GetLogText());
            }
        }
        // -> 重写 Dispose
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null) components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void CtlLogBox_Load(object sender, EventArgs e)
        {
        }

        private void ClearLogItems()
        {
            ctlLogBox.Items.Clear();
        }
        public void ClearLogList()
        {
            // Invoke blocks the calling thread until ClearLogItems has run on the control's
            // thread.
            if (this.InvokeRequired)
            {
                // -> 清理日志
                this.Invoke(new MethodInvoker(ClearLogItems));
            }
            else { ctlLogBox.Items.Clear(); }
        }
    }
}
