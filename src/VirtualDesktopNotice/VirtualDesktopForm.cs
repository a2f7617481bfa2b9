using System;
using System.Drawing;
using System.Windows.Forms;
using VirtualDesktops;

namespace VirtualDesktopNotice
{
    /// <summary>
    /// The small window started with -vd on a virtual desktop: it names the return hotkeys and
    /// switches back to the main desktop ("Default").
    /// </summary>
    public class VirtualDesktopForm : Form
    {
        private Label lblInfo;
        private Button btnReturn;

        public VirtualDesktopForm()
        {
            lblInfo = new Label();
            btnReturn = new Button();
            lblInfo.Location = new Point(12, 12);
            lblInfo.Size = new Size(260, 48);
            lblInfo.Text = "当前是虚拟桌面.\r\n可用热键Ctrl+Alt+~ 或Ctrl+Alt+Esc返回主桌面";
            btnReturn.Location = new Point(12, 66);
            btnReturn.Size = new Size(260, 30);
            btnReturn.Text = "返回主桌面";
            btnReturn.Click += new EventHandler(btnReturn_Click);
            Controls.Add(lblInfo);
            Controls.Add(btnReturn);
            ClientSize = new Size(284, 108);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            Text = "虚拟桌面";
        }

        private void btnReturn_Click(object sender, EventArgs e)
        {
            IntPtr main = NativeDesktop.OpenDesktop("Default", 0, false, NativeDesktop.DesktopAllAccess);
            NativeDesktop.wvy5Z6AIw(main);
        }
    }
}
