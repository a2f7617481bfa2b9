/*
 * An About dialog that, on load, fills placeholder text in its labels with the company, site and
 * version values from AppInfo.UpdateChecker2, and reveals activation and sales items when the
 * feature mode is nonzero. If a server URL is available, it loads a remote page into the embedded
 * browser. Its link labels open the system info, startup, feedback or site windows.
 */
namespace App.Forms
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Security.Permissions;
    using System.Text;
    using System.Web;
    using System.Windows.Forms;

    internal class AboutForm : Form
    {
        private IContainer components;
        private LinkLabel llUrl;
        private Label lblAbout2;
        private Label lInfo;
        private Label lblVer;
        private LinkLabel llSysInfo;
        private LinkLabel llSn;
        private LinkLabel llFeedback;
        private WebBrowser web;
        private Label lSale;

        internal AboutForm()
        {
            this.InitializeComponent();
        }

        private void AboutForm_Load(object sender, EventArgs e)
        {
            this.Icon = AppInfo.UpdateChecker2.AppIcon;
            this.lInfo.Text = this.lInfo.Text.Replace("{ViewComp}", AppInfo.UpdateChecker2.CompanyName);
            this.llUrl.Text = this.llUrl.Text.Replace("{ViewSite}", AppInfo.UpdateChecker2.SiteName);
            // Any nonzero mode shows the activation link and sales note, which the designer hides.
            if (App.Config.FeatureFlags.Mode != 0)
            {
                this.llSn.Visible = true;
                this.lSale.Visible = true;
            }
            this.lblVer.Text = "  本软件版本:" + AppInfo.UpdateChecker2.AppVersion + "  微构架版本:Net4.5 CV";
            string serverUrl = AppInfo.UpdateChecker2.GetServerUrl();
            // An empty server URL skips navigation, so the browser stays on the about:blank page
            // set in the designer.
            if (serverUrl != "")
            {
                // Each value is UTF-8 URL-encoded so that non-ASCII names or characters such as &
                // cannot break the query string.
                string company = HttpUtility.UrlEncode(AppInfo.UpdateChecker2.CompanyName, Encoding.UTF8);
                string softName = HttpUtility.UrlEncode(AppInfo.UpdateChecker2.SoftName, Encoding.UTF8);
                string site = HttpUtility.UrlEncode(AppInfo.UpdateChecker2.SiteName, Encoding.UTF8);
                // serverUrl is joined directly to the page name, so it must already end with a
                // path separator.
                this.web.Navigate(serverUrl + "soft_data.aspx?pv=swf&meta=about&name=" + softName + "&comp=" + company + "&site=" + site);
            }
        }

        private void llSysInfo_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            new SystemInfoForm().Show();
        }

        private void llSn_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            App.Data.MainProgram.ShowStartupForm();
        }

        private void llFeedback_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            SoftwareFeedback.FeedbackForm form = new SoftwareFeedback.FeedbackForm();
            form.Show();
            form.BeginFeedback(1, "");
        }

        private void llUrl_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            App.Users.Bootstrapper.OpenUrl(this.llUrl.Text);
        }

        protected override void Dispose(bool disposing)
        {
            if ((disposing && (this.components != null)))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.llFeedback = new LinkLabel();
            this.lblAbout2 = new Label();
            this.lInfo = new Label();
            this.llSysInfo = new LinkLabel();
            this.llUrl = new LinkLabel();
            this.lblVer = new Label();
            this.llSn = new LinkLabel();
            this.web = new WebBrowser();
            this.lSale = new Label();
            base.SuspendLayout();
            this.llFeedback.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.llFeedback.AutoEllipsis = true;
            this.llFeedback.AutoSize = true;
            this.llFeedback.LinkColor = Color.Navy;
            this.llFeedback.Location = new Point(0x17a, 0x91);
            this.llFeedback.Name = "llS1";
            this.llFeedback.Size = new Size(0x35, 12);
            this.llFeedback.TabIndex = 0x13;
            this.llFeedback.TabStop = true;
            this.llFeedback.Text = "使用反馈";
            this.llFeedback.LinkClicked += new LinkLabelLinkClickedEventHandler(this.llFeedback_LinkClicked);
            this.lblAbout2.AutoSize = true;
            this.lblAbout2.Location = new Point(0x69, 0xc0);
            this.lblAbout2.Name = "lblAbout2";
            this.lblAbout2.Size = new Size(0x9b, 12);
            this.lblAbout2.TabIndex = 13;
            this.lblAbout2.Text = "欢迎您访问本软件官方网站:";
            this.lInfo.Location = new Point(0x11, 0xdb);
            this.lInfo.Name = "lInfo";
            this.lInfo.Size = new Size(460, 0x1c);
            this.lInfo.TabIndex = 14;
            this.lInfo.Text = "感谢您使用本软件,本软件是由{ViewComp}软件提供";
            this.lInfo.TextAlign = ContentAlignment.MiddleCenter;
            this.llSysInfo.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.llSysInfo.AutoEllipsis = true;
            this.llSysInfo.AutoSize = true;
            this.llSysInfo.LinkColor = Color.Navy;
            this.llSysInfo.Location = new Point(0x1b5, 0x91);
            this.llSysInfo.Name = "llSysInfo";
            this.llSysInfo.Size = new Size(0x35, 12);
            this.llSysInfo.TabIndex = 0x12;
            this.llSysInfo.TabStop = true;
            this.llSysInfo.Text = "系统信息";
            this.llSysInfo.LinkClicked += new LinkLabelLinkClickedEventHandler(this.llSysInfo_LinkClicked);
            this.llUrl.AutoSize = true;
            this.llUrl.LinkColor = Color.Navy;
            this.llUrl.Location = new Point(0x10a, 0xc0);
            this.llUrl.Name = "llUrl";
            this.llUrl.Size = new Size(0x6b, 12);
            this.llUrl.TabIndex = 10;
            this.llUrl.TabStop = true;
            this.llUrl.Text = "http://{ViewSite}";
            this.llUrl.LinkClicked += new LinkLabelLinkClickedEventHandler(this.llUrl_LinkClicked);
            this.lblVer.Location = new Point(0x13, 0x120);
            this.lblVer.Name = "lblVer";
            this.lblVer.Size = new Size(0x1ca, 0x12);
            this.lblVer.TabIndex = 0x11;
            this.lblVer.Text = "ver";
            this.lblVer.TextAlign = ContentAlignment.MiddleCenter;
            this.llSn.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.llSn.AutoEllipsis = true;
            this.llSn.AutoSize = true;
            this.llSn.Location = new Point(0x13f, 0x91);
            this.llSn.Name = "llSn";
            this.llSn.Size = new Size(0x35, 12);
            this.llSn.TabIndex = 0x12;
            this.llSn.TabStop = true;
            this.llSn.Text = "正版激活";
            this.llSn.TextAlign = ContentAlignment.TopRight;
            this.llSn.Visible = false;
            this.llSn.LinkColor = Color.Navy;
            this.llSn.LinkClicked += new LinkLabelLinkClickedEventHandler(this.llSn_LinkClicked);
            this.web.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.web.Location = new Point(-1, -2);
            this.web.MinimumSize = new Size(20, 20);
            this.web.AllowWebBrowserDrop = false;
            this.web.IsWebBrowserContextMenuEnabled = false;
            this.web.Name = "web";
            this.web.ScriptErrorsSuppressed = true;
            this.web.ScrollBarsEnabled = false;
            this.web.Size = new Size(500, 0x8d);
            this.web.TabIndex = 0x13;
            this.web.Url = new Uri("about:blank", UriKind.Absolute);
            this.web.WebBrowserShortcutsEnabled = false;
            this.lSale.Location = new Point(0x11, 250);
            this.lSale.Name = "lSale";
            this.lSale.Size = new Size(460, 0x1c);
            this.lSale.TabIndex = 0x12;
            this.lSale.Text = "购买本软件可从代理商处购买,购买后即可立即成为正版,详情见官方网站";
            this.lSale.TextAlign = ContentAlignment.MiddleCenter;
            this.lSale.Visible = false;
            base.AutoScaleDimensions = new SizeF(6f, 12f);
            this.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(0x1f3, 330);
            base.Controls.Add(this.lSale);
            base.Controls.Add(this.web);
            base.Controls.Add(this.lblVer);
            base.Controls.Add(this.llFeedback);
            base.Controls.Add(this.lInfo);
            base.Controls.Add(this.llSn);
            base.Controls.Add(this.lblAbout2);
            base.Controls.Add(this.llUrl);
            base.Controls.Add(this.llSysInfo);
            base.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            base.Name = "ifrmAbout";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "关于本软件";
            base.Load += new EventHandler(this.AboutForm_Load);
            base.ResumeLayout(false);
            base.PerformLayout();
        }
    }
}
