/*
 * A tool window for a virtual desktop. It shows a note on the return hotkeys and has a button that
 * opens the desktop named Default and switches to it.
 */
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
            InitializeComponent();
        }

        private void btnReturn_Click(object sender, EventArgs e)
        {
            // Only the visible desktop changes. This window's thread stays on its own desktop.
            IntPtr main = NativeDesktop.OpenDesktop("Default", 0, false, NativeDesktop.DesktopAllAccess);
            NativeDesktop.SwitchDesktop(main);
        }

        private void InitializeComponent()
        {
            lblInfo = new Label();
            btnReturn = new Button();
            SuspendLayout();

            lblInfo.Location = new Point(12, 12);
            lblInfo.Name = "lblInfo";
            lblInfo.Size = new Size(260, 48);
            lblInfo.TabIndex = 0;
            lblInfo.Text = "当前是虚拟桌面.\r\n可用热键Ctrl+Alt+~ 或Ctrl+Alt+Esc返回主桌面";

            btnReturn.Location = new Point(12, 66);
            btnReturn.Name = "btnReturn";
            btnReturn.Size = new Size(260, 30);
            btnReturn.TabIndex = 1;
            btnReturn.Text = "返回主桌面";
            btnReturn.Click += new EventHandler(btnReturn_Click);

            ClientSize = new Size(284, 108);
            Controls.Add(lblInfo);
            Controls.Add(btnReturn);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            Name = "VirtualDesktopForm";
            Text = "虚拟桌面";
            ResumeLayout(false);
        }
    }
}
