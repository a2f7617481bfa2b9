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
        public TopBarControl()
        {
            FlowLayoutPanel panel = new FlowLayoutPanel();
            panel.Dock = DockStyle.Fill;
            panel.WrapContents = false;
            panel.Controls.Add(NewLink("帮助", delegate { MainProgram.HandleMenuCommand("help"); }));
            panel.Controls.Add(NewLink("关于", delegate { MainProgram.HandleMenuCommand("about"); }));
            panel.Controls.Add(NewLink("换肤", delegate { MainProgram.HandleMenuCommand("skin"); }));
            panel.Controls.Add(NewLink("自启动", delegate { MainProgram.ShowMainForm(); }));
            panel.Controls.Add(NewLink("设置", delegate { new SettingsUi.SettingsForm().Show(); }));
            Controls.Add(panel);
            Size = new Size(226, 25);
        }

        private static LinkLabel NewLink(string text, EventHandler click)
        {
            LinkLabel link = new LinkLabel();
            link.AutoSize = true;
            link.Text = text;
            link.Click += click;
            return link;
        }
    }
}
