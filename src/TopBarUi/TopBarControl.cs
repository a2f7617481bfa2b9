/*
 * A row of link labels that passes each menu click on to the main program. Help, about and skin go
 * through HandleMenuCommand with a command word, autostart opens its own form, and settings opens
 * a settings window.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using App.Data;

namespace TopBarUi
{
    /// <summary>
    /// The program's menu bar: help, about, skin, autostart and settings.
    /// </summary>
    public class TopBarControl : UserControl
    {
        private FlowLayoutPanel flpMenu;
        private LinkLabel llHelp;
        private LinkLabel llAbout;
        private LinkLabel llSkin;
        private LinkLabel llAutoRun;
        private LinkLabel llSettings;

        public TopBarControl()
        {
            InitializeComponent();
        }

        private void llHelp_Click(object sender, EventArgs e)
        {
            MainProgram.HandleMenuCommand("help");
        }

        private void llAbout_Click(object sender, EventArgs e)
        {
            MainProgram.HandleMenuCommand("about");
        }

        private void llSkin_Click(object sender, EventArgs e)
        {
            MainProgram.HandleMenuCommand("skin");
        }

        private void llAutoRun_Click(object sender, EventArgs e)
        {
            MainProgram.ShowAutoStartForm();
        }

        private void llSettings_Click(object sender, EventArgs e)
        {
            // Each click opens a new, modeless settings window, so repeated clicks can leave
            // several windows open.
            new SettingsUi.SettingsForm().Show();
        }

        private void InitializeComponent()
        {
            flpMenu = new FlowLayoutPanel();
            llHelp = new LinkLabel();
            llAbout = new LinkLabel();
            llSkin = new LinkLabel();
            llAutoRun = new LinkLabel();
            llSettings = new LinkLabel();
            flpMenu.SuspendLayout();
            SuspendLayout();

            flpMenu.Controls.Add(llHelp);
            flpMenu.Controls.Add(llAbout);
            flpMenu.Controls.Add(llSkin);
            flpMenu.Controls.Add(llAutoRun);
            flpMenu.Controls.Add(llSettings);
            flpMenu.Dock = DockStyle.Fill;
            flpMenu.Location = new Point(0, 0);
            flpMenu.Name = "flpMenu";
            flpMenu.Size = new Size(226, 25);
            flpMenu.TabIndex = 0;
            flpMenu.WrapContents = false;

            llHelp.AutoSize = true;
            llHelp.Location = new Point(3, 0);
            llHelp.Name = "llHelp";
            llHelp.Size = new Size(29, 12);
            llHelp.TabIndex = 0;
            llHelp.Text = "帮助";
            llHelp.Click += new EventHandler(llHelp_Click);

            llAbout.AutoSize = true;
            llAbout.Location = new Point(38, 0);
            llAbout.Name = "llAbout";
            llAbout.Size = new Size(29, 12);
            llAbout.TabIndex = 1;
            llAbout.Text = "关于";
            llAbout.Click += new EventHandler(llAbout_Click);

            llSkin.AutoSize = true;
            llSkin.Location = new Point(73, 0);
            llSkin.Name = "llSkin";
            llSkin.Size = new Size(29, 12);
            llSkin.TabIndex = 2;
            llSkin.Text = "换肤";
            llSkin.Click += new EventHandler(llSkin_Click);

            llAutoRun.AutoSize = true;
            llAutoRun.Location = new Point(108, 0);
            llAutoRun.Name = "llAutoRun";
            llAutoRun.Size = new Size(41, 12);
            llAutoRun.TabIndex = 3;
            llAutoRun.Text = "自启动";
            llAutoRun.Click += new EventHandler(llAutoRun_Click);

            llSettings.AutoSize = true;
            llSettings.Location = new Point(155, 0);
            llSettings.Name = "llSettings";
            llSettings.Size = new Size(29, 12);
            llSettings.TabIndex = 4;
            llSettings.Text = "设置";
            llSettings.Click += new EventHandler(llSettings_Click);

            Controls.Add(flpMenu);
            Name = "TopBarControl";
            Size = new Size(226, 25);
            flpMenu.ResumeLayout(false);
            flpMenu.PerformLayout();
            ResumeLayout(false);
        }
    }
}
