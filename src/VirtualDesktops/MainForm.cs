/*
 * Runs the tray-resident main window of a virtual desktop tool. It shows a preview for the main
 * desktop and for each added desktop, and turns hotkey messages and button clicks into calls on a
 * HotkeyManager. MainForm_Load builds that manager and registers the hotkeys, so WndProc, the
 * handlers and RefreshDesktopList rely on Load having run. Closing only hides the window. Exiting
 * goes through btnExit_Click, which frees desktops and hotkeys before Application.Exit lets
 * FormClosing finish.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;
using System.ComponentModel;

using DesktopHotkeys;
using TopBarUi;
using VersionNotice;
using UpdateNotifier;

namespace VirtualDesktops
{
    public class MainForm : Form
    {
        /// <summary>
        /// Created in MainForm_Load from this window's handle. It supplies mainDesktop and the
        /// desktops list that the handlers below read, so it is null until Load has run.
        /// </summary>
        private HotkeyManager hotkeyManager;
        private XmlSettings.XmlSettingsStore settingsStore;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ListBox lbDesks;
        private TopBarControl ctcTopBar1;
        private System.Windows.Forms.FlowLayoutPanel flpDef;
        private System.Windows.Forms.Button btnAdd;
        #region 托盘
        private System.Windows.Forms.NotifyIcon notifyIcon;
        private System.Windows.Forms.ContextMenuStrip cmsDef;
        private System.Windows.Forms.ToolStripMenuItem cmsDef_Main;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem cmsDef_Exit;
        #endregion
        private System.Windows.Forms.Button btnExit;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.Label linfo;
        private UpdateBanner ctcFreeDownBar1;
        private UpdateCheckPanel ctcUpBar1;

        public MainForm()
        {
            InitializeComponent();
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            this.Icon = AppInfo.UpdateChecker2.AppIcon;
            this.Text = this.Text.Replace("{on}", AppInfo.UpdateChecker2.SoftName).Replace("{sn}", AppInfo.UpdateChecker2.CompanyName);
            notifyIcon.Icon = global::telraRen.Free_Desktop.Properties.Resources.icon;
            notifyIcon.Text = this.Text;
            // The hand-over to the updater ends the process from the update thread (Environment.Exit):
            // the tray icon is taken away on this window's thread first.
            AppDomain.CurrentDomain.ProcessExit += delegate { if (!IsDisposed) Invoke(new MethodInvoker(notifyIcon.Dispose)); };
            hotkeyManager = new HotkeyManager(this.Handle);
            hotkeyManager.RegisterHotkeys();
            // Runs after the manager exists because it reads mainDesktop and desktops.
            RefreshDesktopList();
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only Application.Exit and the end of the Windows session let the form close, and take the
            // tray icon with it; the session's end first releases desktops and hotkeys, as the exit button
            // does. Every other close reason hides it to the tray and cancels, so desktops and hotkeys stay alive.
            if (e.CloseReason == CloseReason.WindowsShutDown)
            {
                hotkeyManager.CloseDesktops();
                hotkeyManager.UnregisterHotkeys();
            }
            if (e.CloseReason == CloseReason.ApplicationExitCall || e.CloseReason == CloseReason.WindowsShutDown)
            {
                notifyIcon.Dispose();
                return;
            }
            this.Visible = false;
            e.Cancel = true;
        }

        protected override void WndProc(ref Message m)
        {
            // Messages with code 0x312 go to ProcessHotKeyMessage first; every message, handled or
            // not, still reaches base.WndProc.
            if (m.Msg == 0x312)
            {
                ProcessHotKeyMessage(m);
            }
            base.WndProc(ref m);
        }

        internal void ProcessHotKeyMessage(System.Windows.Forms.Message m)
        {
            // The id arrives in WParam and is compared as decimal text. Ids 801 and 802 return to
            // the main desktop, and 810 closes the added desktops and rebuilds the previews. Any
            // other id is read as 1000 plus a desktop id.
            string hotkeyId = m.WParam.ToString();
            if (hotkeyId == "801" || hotkeyId == "802")
            {
                NativeDesktop.SwitchDesktop(hotkeyManager.mainDesktop.Handle);
                NativeDesktop.SetThreadDesktop(hotkeyManager.mainDesktop.Handle);
                return;
            }
            if (hotkeyId == "810")
            {
                hotkeyManager.CloseDesktops();
                RefreshDesktopList();
                return;
            }
            // For example, id 1003 gives "3", which is compared as text with each DesktopId; if
            // none matches, nothing happens.
            string desktopId = (Convert.ToInt32(hotkeyId) - 1000).ToString();
            for (int i = 0; i < hotkeyManager.desktops.Count; i++)
            {
                DesktopTask task = new DesktopTask();
                task.Desktop = hotkeyManager.desktops[i];
                if (task.Desktop.DesktopId == desktopId)
                {
                    // The switch runs on a new thread, so DesktopTask.Run calls SetThreadDesktop
                    // from that thread rather than from the window's thread.
                    Thread thread = new Thread(new ThreadStart(task.Run));
                    thread.Start();
                    return;
                }
            }
        }

        /// <summary>
        /// Enumeration callback started by lbDesks_Click. It adds each name except Winlogon and
        /// Disconnect, and returns true for every name, skipped ones included.
        /// </summary>
        private bool OnDesktopEnumerated(string name, int param)
        {
            if (name != "Winlogon" && name != "Disconnect")
            {
                lbDesks.Items.Add(name);
            }
            return true;
        }

        private void RefreshDesktopList()
        {
            // The panel is rebuilt from scratch, so repeated calls after adding or closing
            // desktops leave no duplicate previews.
            this.flpDef.Controls.Clear();
            DesktopPreview mainPreview = new DesktopPreview();
            mainPreview.SetDesktop(hotkeyManager.mainDesktop);
            mainPreview.pbPreview.Image = global::telraRen.Free_Desktop.Properties.Resources.MainImage();
            toolTip.SetToolTip(mainPreview, "当前的主桌面.可用热键Ctrl+Alt+~ 或Ctrl+Alt+Esc来返回");
            this.flpDef.Controls.Add(mainPreview);
            for (int i = 0; i < hotkeyManager.desktops.Count; i++)
            {
                DesktopPreview preview = new DesktopPreview();
                preview.SetDesktop(hotkeyManager.desktops[i]);
                preview.pbPreview.Image = global::telraRen.Free_Desktop.Properties.Resources.DeskImage();
                // The DesktopId appears twice in the tooltip: once as the desktop number and once
                // as the key after Ctrl+Alt+.
                toolTip.SetToolTip(preview, string.Concat(new string[]{
			"鼠标点这里可以进入虚拟桌面",
			preview.Desktop.DesktopId,
			"\r\n也可使用热键Ctrl+Alt+",
			preview.Desktop.DesktopId,
			"进入" }));
                this.flpDef.Controls.Add(preview);
            }
        }

        private void lbDesks_Click(object sender, EventArgs e)
        {
            // The list is cleared first so each click shows a fresh list of this process's
            // window-station desktops, filled by OnDesktopEnumerated.
            lbDesks.Items.Clear();
            WindowFilterHandler handler = new WindowFilterHandler(OnDesktopEnumerated);
            NativeDesktop.EnumDesktops(NativeDesktop.GetProcessWindowStation(), handler, 0);
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            // The count is checked before adding. At 3, a notice is shown but the fourth desktop
            // is still added. At 9 or more, the method returns, so at most 9 added desktops exist.
            if (hotkeyManager.desktops.Count == 3)
            {
                MessageBox.Show("一般情况下3个虚拟桌面就足够用了,这已经是第4个了\r\n开了太多的虚拟桌面而不使的话用会稍占系统资源.", "提示");
            }
            if (hotkeyManager.desktops.Count >= 9)
            {
                MessageBox.Show("最多开9个虚拟桌面,不能再开了.", "提示");
                return;
            }
            hotkeyManager.AddDesktop();
            RefreshDesktopList();
        }

        private void cmsDef_Main_Click(object sender, EventArgs e)
        {
            this.Visible = true;
        }

        private void cmsDef_Exit_Click(object sender, EventArgs e)
        {
            // Passes nulls because btnExit_Click never reads its arguments.
            btnExit_Click(null, null);
        }

        private void btnExit_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("完全退出本软件后您的系统将同时退出虚拟桌面,确认这么做吗?", "退出", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK)
            {
                return;
            }
            // Desktops and hotkeys are released first. Application.Exit then closes with reason
            // ApplicationExitCall, which makes MainForm_FormClosing dispose the tray icon and let
            // the window close instead of hiding it.
            hotkeyManager.CloseDesktops();
            hotkeyManager.UnregisterHotkeys();
            Application.Exit();
        }

        private void notifyIcon_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // A left click only shows a hidden window; a right click opens the tray menu at the
            // cursor's screen position.
            if (e.Button == MouseButtons.Left)
            {
                if (!this.Visible)
                {
                    this.Visible = true;
                }
            }
            if (e.Button == MouseButtons.Right)
            {
                cmsDef.Show(new System.Drawing.Point(Cursor.Position.X, Cursor.Position.Y));
            }
        }

        #region Cleanup 清理
        protected override void Dispose(bool disposing)
        {
            // components owns the tray icon, context menu and tooltip created in
            // InitializeComponent, so they are disposed with the form.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.lbDesks = new System.Windows.Forms.ListBox();
            this.flpDef = new System.Windows.Forms.FlowLayoutPanel();
            this.btnAdd = new System.Windows.Forms.Button();
            this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.cmsDef = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.cmsDef_Main = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.cmsDef_Exit = new System.Windows.Forms.ToolStripMenuItem();
            this.btnExit = new System.Windows.Forms.Button();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.linfo = new System.Windows.Forms.Label();
            this.ctcFreeDownBar1 = new UpdateBanner();
            this.ctcTopBar1 = new TopBarControl();
            this.ctcUpBar1 = new UpdateCheckPanel();
            this.cmsDef.SuspendLayout();
            this.SuspendLayout();
            #region 虚拟桌面列表
            this.lbDesks.FormattingEnabled = true;
            this.lbDesks.ItemHeight = 12;
            this.lbDesks.Location = new System.Drawing.Point(357, 112);
            this.lbDesks.Name = "lbDesks";
            this.lbDesks.Size = new System.Drawing.Size(122, 52);
            this.lbDesks.TabIndex = 10;
            this.lbDesks.Visible = false;
            this.lbDesks.Click += new System.EventHandler(this.lbDesks_Click);
            #endregion
            this.flpDef.AutoScroll = true;
            this.flpDef.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.flpDef.Location = new System.Drawing.Point(10, 11);
            this.flpDef.Name = "flpDef";
            this.flpDef.Size = new System.Drawing.Size(268, 253);
            this.flpDef.TabIndex = 24;
            this.btnAdd.Location = new System.Drawing.Point(335, 65);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(174, 39);
            this.btnAdd.TabIndex = 25;
            this.btnAdd.Text = "新增一个虚拟桌面";
            this.toolTip.SetToolTip(this.btnAdd, "快捷的新增一个虚拟桌面\r\n最好是用到几个就加几个\r\n不要一下加了一堆,闲着占内存");
            this.btnAdd.UseVisualStyleBackColor = true;
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            #region 托盘图标
            this.notifyIcon.Visible = true;
            this.notifyIcon.MouseClick += new System.Windows.Forms.MouseEventHandler(this.notifyIcon_MouseClick);
            this.cmsDef.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.cmsDef_Main, this.toolStripSeparator1, this.cmsDef_Exit });
            this.cmsDef.Name = "cmsDef";
            this.cmsDef.Size = new System.Drawing.Size(137, 54);
            this.cmsDef_Main.Name = "cmsDef_Main";
            this.cmsDef_Main.Size = new System.Drawing.Size(136, 22);
            this.cmsDef_Main.Text = "显示主界面";
            this.cmsDef_Main.Click += new System.EventHandler(this.cmsDef_Main_Click);
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(133, 6);
            this.cmsDef_Exit.Name = "cmsDef_Exit";
            this.cmsDef_Exit.Size = new System.Drawing.Size(136, 22);
            this.cmsDef_Exit.Text = "退出本软件";
            this.cmsDef_Exit.Click += new System.EventHandler(this.cmsDef_Exit_Click);
            #endregion
            this.btnExit.Location = new System.Drawing.Point(335, 227);
            this.btnExit.Name = "btnExit";
            this.btnExit.Size = new System.Drawing.Size(174, 34);
            this.btnExit.TabIndex = 30;
            this.btnExit.Text = "退出本软件";
            this.toolTip.SetToolTip(this.btnExit, "释放所有虚拟桌面资源,彻底退出本软件");
            this.btnExit.UseVisualStyleBackColor = true;
            this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
            #region 提示
            this.toolTip.AutoPopDelay = 5000;
            this.toolTip.InitialDelay = 1;
            this.toolTip.IsBalloon = true;
            this.toolTip.ReshowDelay = 100;
            #endregion
            this.linfo.AutoSize = true;
            this.linfo.Enabled = false;
            this.linfo.Location = new System.Drawing.Point(321, 171);
            this.linfo.Name = "linfo";
            this.linfo.Size = new System.Drawing.Size(209, 36);
            this.linfo.TabIndex = 32;
            this.linfo.Text = "注意: Ctrl+Alt+~  和  Ctrl+Alt+Esc\r\n\r\n同为返回主桌面热键,从虚拟桌面切出";
            this.ctcFreeDownBar1.Location = new System.Drawing.Point(251, 288);
            this.ctcFreeDownBar1.Name = "ctcFreeDownBar1";
            this.ctcFreeDownBar1.Size = new System.Drawing.Size(316, 18);
            this.ctcFreeDownBar1.TabIndex = 33;
            this.ctcTopBar1.Location = new System.Drawing.Point(342, 11);
            this.ctcTopBar1.Name = "ctcTopBar1";
            this.ctcTopBar1.Size = new System.Drawing.Size(226, 25);
            this.ctcTopBar1.TabIndex = 22;
            this.ctcUpBar1.Location = new System.Drawing.Point(12, 290);
            this.ctcUpBar1.Name = "ctcUpBar1";
            this.ctcUpBar1.Size = new System.Drawing.Size(125, 17);
            this.ctcUpBar1.TabIndex = 34;
            #region 底
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(585, 321);
            this.Controls.Add(this.ctcUpBar1);
            this.Controls.Add(this.btnAdd);
            this.Controls.Add(this.ctcFreeDownBar1);
            this.Controls.Add(this.btnExit);
            this.Controls.Add(this.flpDef);
            this.Controls.Add(this.ctcTopBar1);
            this.Controls.Add(this.lbDesks);
            this.Controls.Add(this.linfo);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmMain";
            this.ShowInTaskbar = false;
            this.Text = "{on} - {sn}软件出品";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.cmsDef.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
            #endregion
        }

        #endregion

        /// <summary>
        /// Carries one desktop to a worker thread. Run switches to that desktop and calls
        /// SetThreadDesktop only when SwitchDesktop returns true.
        /// </summary>
        private sealed class DesktopTask
        {
            public Desktops.Desktop Desktop;

            internal void Run()
            {
                if (NativeDesktop.SwitchDesktop(Desktop.Handle))
                {
                    NativeDesktop.SetThreadDesktop(Desktop.Handle);
                }
            }
        }
    }
}
