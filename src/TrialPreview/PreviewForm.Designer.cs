using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

namespace TrialPreview
{
	internal partial class PreviewForm : Form
	{
		private IContainer components;

		private Button btnClose;

		private Button btnSn;

		private WebBrowser web;

		internal PreviewForm()
		{
			InitializeComponent();
		}

		private void BtnClose_Click(object s, EventArgs ad)
		{
			Close();
		}

		private void BtnSn_Click(object s, EventArgs ad)
		{
			App.Data.MainProgram.ShowStartupForm();
		}

        private void PreviewForm_Load(object s, EventArgs ad)
        {
            SetControlText(this, ConcatStrings(GetControlText(this), " - ", AppInfo.UpdateChecker2.SoftName));
            string serverUrl = (string)GetServerUrl();
            if (!IsNotEqual(serverUrl, ""))
            {
                return;
            }
            string pageUrl = string.Concat(serverUrl, "soft_data.aspx?pv=swf&meta=prev&pn=", (string)GetProductName());
            NavigateBrowser(web, pageUrl);
        }

        protected override void Dispose(bool s)
        {
            if (s && components != null)
            {
                DisposeObject(components);
            }
            base.Dispose(s);
        }

		private void InitializeComponent()
		{
			ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(PreviewForm));
			btnClose = new Button();
			btnSn = new Button();
			web = new WebBrowser();
			SuspendControlLayout(this);
			SetLocation(btnClose, new Point(263, 135));
			SetControlName(btnClose, "btnClose");
			btnClose.Size = new Size(164, 23);
			SetTabIndex(btnClose, 1);
			SetControlText(btnClose, "我知道了,继续试用");
			SetUseVisualStyleBackColor(btnClose, true);
			AddClickHandler(btnClose, new EventHandler(BtnClose_Click));
			SetLocation(btnSn, new Point(123, 135));
			btnSn.Name = "btnSn";
			SetSize(btnSn, new Size(134, 23));
			btnSn.TabIndex = 2;
			btnSn.Text = "激活为正版";
			SetUseVisualStyleBackColor(btnSn, true);
			AddClickHandler(btnSn, new EventHandler(BtnSn_Click));
			SetAllowWebBrowserDrop(web, false);
			SetAnchor(web, AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			web.IsWebBrowserContextMenuEnabled = false;
			web.Location = new Point(0, 0);
			SetMinimumSize(web, new Size(20, 20));
			SetControlName(web, "web");
			SetScriptErrorsSuppressed(web, true);
			SetScrollBarsEnabled(web, false);
			SetSize(web, new Size(450, 120));
			SetTabIndex(web, 20);
			SetUrl(web, new Uri("about:blank", UriKind.Absolute));
			SetWebBrowserShortcutsEnabled(web, false);
			SetAutoScaleDimensions(this, new SizeF(6f, 12f));
			SetAutoScaleMode(this, AutoScaleMode.Font);
			SetClientSize(this, new Size(449, 173));
			AddControl(GetControls(this), web);
			AddControl(Controls, btnSn);
			AddControl(GetControls(this), btnClose);
			SetFormBorderStyle(this, FormBorderStyle.FixedSingle);
			SetIcon(this, (Icon)GetResourceObject(componentResourceManager, "$this.Icon"));
			SetMaximizeBox(this, false);
			SetMinimizeBox(this, false);
			Name = "ifrmPrev";
			StartPosition = FormStartPosition.CenterScreen;
			SetTag(this, "ifrmPrev");
			SetControlText(this, "试用版提示");
			AddLoadHandler(this, new EventHandler(PreviewForm_Load));
			ResumeControlLayout(this, false);
		}

        internal static object GetControlText(object s)
        {
            return ((System.Windows.Forms.Control)s).Text;
        }

        internal static object ConcatStrings(object s, object ad, object ae)
        {
            return string.Concat((string)s, (string)ad, (string)ae);
        }

        internal static void SetControlText(object s, object ad)
        {
            ((System.Windows.Forms.Control)s).Text = (string)ad;
        }

        internal static object GetServerUrl()
        {
            return AppInfo.UpdateChecker2.GetServerUrl();
        }

        internal static bool IsNotEqual(object s, object ad)
        {
            return (string)s != (string)ad;
        }

        internal static object GetProductName()
        {
            return System.Windows.Forms.Application.ProductName;
        }

        internal static void NavigateBrowser(object s, object ad)
        {
            ((System.Windows.Forms.WebBrowser)s).Navigate((string)ad);
        }

        internal static void DisposeObject(object s)
        {
            ((System.IDisposable)s).Dispose();
        }

        internal static void SuspendControlLayout(object s)
        {
            ((System.Windows.Forms.Control)s).SuspendLayout();
        }

        internal static void SetLocation(object s, System.Drawing.Point ad)
        {
            ((System.Windows.Forms.Control)s).Location = ad;
        }

        internal static void SetControlName(object s, object ad)
        {
            ((System.Windows.Forms.Control)s).Name = (string)ad;
        }

        internal static void SetTabIndex(object s, int ad)
        {
            ((System.Windows.Forms.Control)s).TabIndex = ad;
        }

        internal static void SetUseVisualStyleBackColor(object s, bool ad)
        {
            ((System.Windows.Forms.ButtonBase)s).UseVisualStyleBackColor = ad;
        }

        internal static void AddClickHandler(object s, object ad)
        {
            ((System.Windows.Forms.Control)s).Click += (System.EventHandler)ad;
        }

        internal static void SetSize(object s, System.Drawing.Size ad)
        {
            ((System.Windows.Forms.Control)s).Size = ad;
        }

        internal static void SetAllowWebBrowserDrop(object s, bool ad)
        {
            ((System.Windows.Forms.WebBrowser)s).AllowWebBrowserDrop = ad;
        }

        internal static void SetAnchor(object s, System.Windows.Forms.AnchorStyles ad)
        {
            ((System.Windows.Forms.Control)s).Anchor = ad;
        }

        internal static void SetMinimumSize(object s, System.Drawing.Size ad)
        {
            ((System.Windows.Forms.Control)s).MinimumSize = ad;
        }

        internal static void SetScriptErrorsSuppressed(object s, bool ad)
        {
            ((System.Windows.Forms.WebBrowser)s).ScriptErrorsSuppressed = ad;
        }

        internal static void SetScrollBarsEnabled(object s, bool ad)
        {
            ((System.Windows.Forms.WebBrowser)s).ScrollBarsEnabled = ad;
        }

        internal static void SetUrl(object s, object ad)
        {
            ((System.Windows.Forms.WebBrowser)s).Url = (System.Uri)ad;
        }

        internal static void SetWebBrowserShortcutsEnabled(object s, bool ad)
        {
            ((System.Windows.Forms.WebBrowser)s).WebBrowserShortcutsEnabled = ad;
        }

        internal static void SetAutoScaleDimensions(object s, System.Drawing.SizeF ad)
        {
            ((System.Windows.Forms.ContainerControl)s).AutoScaleDimensions = ad;
        }

        internal static void SetAutoScaleMode(object s, System.Windows.Forms.AutoScaleMode ad)
        {
            ((System.Windows.Forms.ContainerControl)s).AutoScaleMode = ad;
        }

        internal static void SetClientSize(object s, System.Drawing.Size ad)
        {
            ((System.Windows.Forms.Form)s).ClientSize = ad;
        }

        internal static object GetControls(object s)
        {
            return ((System.Windows.Forms.Control)s).Controls;
        }

        internal static void AddControl(object s, object ad)
        {
            ((System.Windows.Forms.Control.ControlCollection)s).Add((System.Windows.Forms.Control)ad);
        }

        internal static void SetFormBorderStyle(object s, System.Windows.Forms.FormBorderStyle ad)
        {
            ((System.Windows.Forms.Form)s).FormBorderStyle = ad;
        }

        internal static object GetResourceObject(object s, object ad)
        {
            return ((System.Resources.ResourceManager)s).GetObject((string)ad);
        }

        internal static void SetIcon(object s, object ad)
        {
            ((System.Windows.Forms.Form)s).Icon = (System.Drawing.Icon)ad;
        }

        internal static void SetMaximizeBox(object s, bool ad)
        {
            ((System.Windows.Forms.Form)s).MaximizeBox = ad;
        }

        internal static void SetMinimizeBox(object s, bool ad)
        {
            ((System.Windows.Forms.Form)s).MinimizeBox = ad;
        }

        internal static void SetTag(object s, object ad)
        {
            ((System.Windows.Forms.Control)s).Tag = ad;
        }

        internal static void AddLoadHandler(object s, object ad)
        {
            ((System.Windows.Forms.Form)s).Load += (System.EventHandler)ad;
        }

        internal static void ResumeControlLayout(object s, bool ad)
        {
            ((System.Windows.Forms.Control)s).ResumeLayout(ad);
        }
    }
}
