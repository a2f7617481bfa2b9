/*
 * Shows a one-line strip with a site link, a "check for update" link and the current version, for
 * use inside a larger window. InitializeComponent builds and places the four child controls and
 * hooks the two LinkClicked handlers and the Load handler. On Load, the design-time texts are
 * swapped for the live version and site name from AppInfo.UpdateChecker2. Clicks hand off to the
 * main program: one opens the site, the other starts an update check. Most property sets go
 * through small static helpers that cast an object argument to the needed WinForms type, so a
 * wrong type throws InvalidCastException.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
namespace VersionNotice
{
	public partial class UpdateBanner : UserControl
	{
		/// <summary>
		/// Owns the tool tip, so disposing this container also disposes it.
		/// </summary>
		private IContainer components;
		private Label lblCopy;
		private LinkLabel btnUpdate;
		private ToolTip toolTip;
		private LinkLabel llUrl;
		private Label lFree;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public UpdateBanner()
		{
			InitializeComponent();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateBanner_Load(object sender, EventArgs e)
		{
			// IndexOf returns -1 when "Microsoft" is absent; if the product name contains it, the
			// placeholder texts "0.0.0" and "{ViewSite}" stay as set in InitializeComponent.
			if(Application.ProductName.IndexOf("Microsoft")<=-1)
			{
				lblCopy.Text="当前版本:" + AppInfo.UpdateChecker2.AppVersion;
				// Replace only acts while "{ViewSite}" is still present, so a second Load leaves
				// the text unchanged.
				llUrl.Text = llUrl.Text.Replace("{ViewSite}", AppInfo.UpdateChecker2.SiteName);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void llUrl_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
OpenUrl("http://" + AppInfo.UpdateChecker2.SiteName);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void btnUpdate_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
// This passes true to CheckForUpdate on the object held in UpdateCheck. That object must be an
// UpdateChecker2, or the cast throws.
CheckForUpdate(App.Data.MainProgram.UpdateCheck, true);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void Dispose(bool disposing)
		{
			// components is created only in InitializeComponent; the null check covers disposal
			// before it ran.
			if(disposing && components != null)
			{
				DisposeObject(components);
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Children are configured inside SuspendLayout, then ResumeLayout(false) followed by
		/// PerformLayout runs a single layout pass; the Load handler is attached last, so it fires
		/// only after every child exists.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			toolTip = new ToolTip(components);
			llUrl = new LinkLabel();
			lFree = new Label();
			btnUpdate = new LinkLabel();
			lblCopy = new Label();
			SuspendControlLayout(this);
			toolTip.AutoPopDelay = 5000;
			toolTip.InitialDelay = 1;
			toolTip.IsBalloon = true;
			SetReshowDelay(toolTip, 100);
			lFree.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			lFree.AutoSize = true;
			SetLocation(lFree, new System.Drawing.Point(3, 5));
			SetControlName(lFree, "lFree");
			SetSize(lFree, new System.Drawing.Size(59, 12));
			lFree.TabIndex = 59;
			lFree.Text = "官方网站:";
			llUrl.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			SetTabStop(llUrl, true);
			llUrl.Location = new System.Drawing.Point(58, 5);
			SetControlName(llUrl, "llUrl");
			SetSize(llUrl, new System.Drawing.Size(85, 12));
			SetTabIndex(llUrl, 60);
			SetLinkColor(llUrl, System.Drawing.Color.Navy);
			SetTextAlign(llUrl, System.Drawing.ContentAlignment.MiddleCenter);
			SetControlText(llUrl, "{ViewSite}");
			AddLinkClickedHandler(llUrl, new LinkLabelLinkClickedEventHandler(llUrl_LinkClicked));
			SetAutoSize(btnUpdate, true);
			SetTabStop(btnUpdate, true);
			SetLocation(btnUpdate, new System.Drawing.Point(144, 5));
			SetControlName(btnUpdate, "btnUpdate");
			SetSize(btnUpdate, new System.Drawing.Size(65, 12));
			SetTabIndex(btnUpdate, 52);
			SetLinkColor(btnUpdate, System.Drawing.Color.Navy);
			SetControlText(btnUpdate, "检查更新版");
			AddLinkClickedHandler(btnUpdate, new LinkLabelLinkClickedEventHandler(btnUpdate_LinkClicked));
			SetLocation(lblCopy, new System.Drawing.Point(214, 3));
			SetControlName(lblCopy, "lblCopy");
			SetSize(lblCopy, new System.Drawing.Size(99, 17));
			lblCopy.TabIndex = 51;
			lblCopy.Text = "当前版本:0.0.0";
			SetTextAlign(lblCopy, System.Drawing.ContentAlignment.MiddleLeft);
			SetAutoScaleDimensions(this, new System.Drawing.SizeF(6f, 12f));
			SetAutoScaleMode(this, System.Windows.Forms.AutoScaleMode.Font);
			AddControl(GetControls(this), llUrl);
			AddControl(GetControls(this), lFree);
			AddControl(GetControls(this), btnUpdate);
			AddControl(GetControls(this), lblCopy);
			SetElementName(this, "CtcFreeDownBar");
			Size = new System.Drawing.Size(318, 22);
			AddLoadHandler(this, new EventHandler(UpdateBanner_Load));
			ResumeLayout(false);
			PerformControlLayout(this);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetProductName()
		{
			return Application.ProductName;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int IndexOfText(object s, object ad)
		{
			// Case-sensitive, culture-sensitive search; a null s throws NullReferenceException.
			return ((string)s).IndexOf((string)ad);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetControlText(object s, object ad)
		{
			((Control)s).Text = (string)ad;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ReplaceText(object s, object ad, object ae)
		{
			return ((string)s).Replace((string)ad, (string)ae);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void OpenUrl(object s)
		{
			// Delegates opening to the main program rather than starting a process here.
			App.Data.MainProgram.OpenWebPage((string)s);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void CheckForUpdate(object s, bool ad)
		{
			((UpdateChecker.UpdateChecker2)s).CheckForUpdate(ad);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void DisposeObject(object s)
		{
			((IDisposable)s).Dispose();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SuspendControlLayout(object s)
		{
			((Control)s).SuspendLayout();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetLocation(object s, Point ad)
		{
			((Control)s).Location = ad;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetControlName(object s, object ad)
		{
			((Control)s).Name = (string)ad;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetSize(object s, Size ad)
		{
			((Control)s).Size = ad;
		}

		/// <summary>
		/// Casts to Label, which also accepts llUrl because LinkLabel derives from Label.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetTextAlign(object s, ContentAlignment ad)
		{
			((Label)s).TextAlign = ad;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetAutoSize(object s, bool ad)
		{
			((Control)s).AutoSize = ad;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetLinkColor(object s, Color ad)
		{
			((LinkLabel)s).LinkColor = ad;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetTabIndex(object s, int ad)
		{
			((Control)s).TabIndex = ad;
		}

		/// <summary>
		/// Casts to LinkLabel, so only the two link labels may be passed.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetTabStop(object s, bool ad)
		{
			((LinkLabel)s).TabStop = ad;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AddLinkClickedHandler(object s, object ad)
		{
			((LinkLabel)s).LinkClicked += (LinkLabelLinkClickedEventHandler)ad;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetReshowDelay(object s, int ad)
		{
			((ToolTip)s).ReshowDelay = ad;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetAnchor(object s, AnchorStyles ad)
		{
			((Control)s).Anchor = ad;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Color GetLinkColor()
		{
			return Color.Navy;
		}

		/// <summary>
		/// UserControl derives from ContainerControl, which is why this control can be passed.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetAutoScaleDimensions(object s, SizeF ad)
		{
			((ContainerControl)s).AutoScaleDimensions = ad;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetAutoScaleMode(object s, AutoScaleMode ad)
		{
			((ContainerControl)s).AutoScaleMode = ad;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetControls(object s)
		{
			return ((Control)s).Controls;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AddControl(object s, object ad)
		{
			((Control.ControlCollection)s).Add((Control)ad);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetElementName(object s, object ad)
		{
			((Control)s).Name = (string)ad;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AddLoadHandler(object s, object ad)
		{
			((UserControl)s).Load += (EventHandler)ad;
		}

		/// <summary>
		/// Applies the layout that was held back while the properties above were being set.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void PerformControlLayout(object s)
		{
			((Control)s).PerformLayout();
		}
	}
}
