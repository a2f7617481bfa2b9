/*
 * Builds a fixed-size settings dialog in InitializeComponent, then sets its icon and preselects
 * both drop-down lists when it loads.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using telraRen.Free_Desktop.Properties;

namespace SettingsUi
{
    /// <summary>
    /// 设置
    /// </summary>
    public class SettingsForm : Form
    {
        private System.ComponentModel.IContainer components;
        private ComboBox cbHotKey;
        private CheckBox chkRun;
        private ComboBox cbRunCount;
        private Button btnSave;
        private Label label1;

        public SettingsForm()
        {
            InitializeComponent();
        }

        private void SettingsForm_Load(object sender, EventArgs e)
        {
            Icon = Resources.icon;

            // Index 1 is the second hot-key entry and index 0 is the first run-count entry; both
            // lists are DropDownList, so only listed items can be chosen.
            cbHotKey.SelectedIndex = 1;
            cbRunCount.SelectedIndex = 0;
        }

        protected override void Dispose(bool disposing)
        {
            // Designer components are released only on an explicit Dispose, not from the
            // finalizer.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            cbHotKey = new ComboBox();
            chkRun = new CheckBox();
            cbRunCount = new ComboBox();
            btnSave = new Button();
            label1 = new Label();
            SuspendLayout();

            cbHotKey.DropDownStyle = ComboBoxStyle.DropDownList;
            cbHotKey.FormattingEnabled = true;
            cbHotKey.Items.AddRange(new object[]
            {
                "热键使用:Alt+数字(默认)",
                "热键使用:Alt+Ctrl+数字",
                "热键使用:Alt+Shift+数字",
                "热键使用:Alt+Ctrl+Shift+数字"
            });
            cbHotKey.Location = new Point(27, 31);
            cbHotKey.Name = "cbHotKey";
            cbHotKey.Size = new Size(202, 20);
            cbHotKey.TabIndex = 0;

            chkRun.AutoSize = true;
            chkRun.Location = new Point(55, 109);
            chkRun.Name = "chkRun";
            chkRun.Size = new Size(156, 16);
            chkRun.TabIndex = 2;
            chkRun.Text = "使用开机自动启动本软件";
            chkRun.UseVisualStyleBackColor = true;

            cbRunCount.DropDownStyle = ComboBoxStyle.DropDownList;
            cbRunCount.FormattingEnabled = true;
            cbRunCount.Items.AddRange(new object[]
            {
                "软件打开时不自动增加虚拟桌面",
                "软件打开时自动增加1个虚拟桌面",
                "软件打开时自动增加2个虚拟桌面",
                "软件打开时自动增加3个虚拟桌面",
                "软件打开时自动增加4个虚拟桌面",
                "软件打开时自动增加5个虚拟桌面",
                "软件打开时自动增加6个虚拟桌面",
                "软件打开时自动增加7个虚拟桌面",
                "软件打开时自动增加8个虚拟桌面",
                "软件打开时自动增加9个虚拟桌面"
            });
            cbRunCount.Location = new Point(27, 68);
            cbRunCount.Name = "cbRunCount";
            cbRunCount.Size = new Size(202, 20);
            cbRunCount.TabIndex = 4;

            btnSave.Enabled = false;
            btnSave.Location = new Point(271, 128);
            btnSave.Name = "btnSave";
            btnSave.Size = new Size(118, 23);
            btnSave.TabIndex = 25;
            btnSave.Text = "保存设置";
            btnSave.UseVisualStyleBackColor = true;

            label1.AutoSize = true;
            label1.Location = new Point(260, 28);
            label1.Name = "label1";
            label1.Size = new Size(143, 60);
            label1.TabIndex = 26;
            label1.Text = "目前本软件是Beta版本,\r\n\r\n暂不提供设置功能\r\n\r\n待新版本出来时逐渐完善.";

            AutoScaleDimensions = new SizeF(6f, 12f);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(485, 214);
            Controls.Add(label1);
            Controls.Add(btnSave);
            Controls.Add(cbRunCount);
            Controls.Add(chkRun);
            Controls.Add(cbHotKey);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmUserSet";
            Text = "设置";
            Load += new EventHandler(SettingsForm_Load);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
