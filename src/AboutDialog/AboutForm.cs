/*
 * Shows a fixed-size notice window whose message is set through SetInfo and whose title and link
 * are filled from AppInfo.UpdateChecker2 on load. Every way out (the close button, closing the
 * window, or the countdown reaching zero) calls Environment.Exit and ends the whole process.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace AboutDialog
{
	internal class AboutForm : Form
	{
		private IContainer components;

		private Label lblInfo;

		private PictureBox pictureBox1;

		private Button btnClose;

		private Label lblAbout2;

		private LinkLabel llUrl;

		private System.Windows.Forms.Timer closeTimer;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public AboutForm()
		{
			InitializeComponent();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void SetInfo(string s)
		{
			lblInfo.Text = s;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void btnClose_Click(object s, EventArgs ad)
		{
			Environment.Exit(0);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AboutForm_Load(object s, EventArgs ad)
		{
			Text = $"{Text} - {AppInfo.UpdateChecker2.SoftName}";
			llUrl.Text = llUrl.Text.Replace("{ViewSite}", AppInfo.UpdateChecker2.SiteName);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AboutForm_FormClosing(object s, FormClosingEventArgs ad)
		{
			// Closing this window ends the whole program, not just the form. It is shown on the binding
			// check's own thread, where Application.Exit would not end the main window's loop.
			Environment.Exit(0);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void closeTimer_Tick(object s, EventArgs ad)
		{
			// Tag starts as the string "60" and becomes an int after the first decrement, so
			// Convert.ToInt32 handles both.
			btnClose.Text = "关 闭 (" + closeTimer.Tag + ")";
			// Tick one shows 60, tick two 59, and tick sixty-one shows 0 and exits, about a minute
			// after loading.
			if (Convert.ToInt32(closeTimer.Tag) == 0)
			{
				Environment.Exit(0);
				return;
			}
			closeTimer.Tag = Convert.ToInt32(closeTimer.Tag) - 1;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void llUrl_LinkClicked(object s, LinkLabelLinkClickedEventArgs ad)
		{
			// Opens the text after the substitution made in AboutForm_Load.
			App.Data.MainProgram.OpenWebPage(llUrl.Text);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void Dispose(bool s)
		{
			if (s && components != null)
			{
				components.Dispose();
			}
			base.Dispose(s);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitializeComponent()
		{
			components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(AboutForm));
			lblInfo = new Label();
			pictureBox1 = new PictureBox();
			btnClose = new Button();
			lblAbout2 = new Label();
			llUrl = new LinkLabel();
			closeTimer = new System.Windows.Forms.Timer(components);
			((ISupportInitialize)pictureBox1).BeginInit();
			SuspendLayout();
			lblInfo.Location = new Point(139, 29);
			lblInfo.Name = "lInfo";
			lblInfo.Size = new Size(294, 72);
			lblInfo.TabIndex = 0;
			lblInfo.Text = "...";
			pictureBox1.Image = (Image)resources.GetObject("pictureBox1.Image");
			pictureBox1.Location = new Point(43, 29);
			pictureBox1.Name = "pictureBox1";
			pictureBox1.Size = new Size(57, 50);
			pictureBox1.TabIndex = 1;
			pictureBox1.TabStop = false;
			btnClose.Location = new Point(331, 104);
			btnClose.Name = "btnClose";
			btnClose.Size = new Size(102, 23);
			btnClose.TabIndex = 2;
			btnClose.Text = "关 闭";
			btnClose.UseVisualStyleBackColor = true;
			btnClose.Click += btnClose_Click;
			lblAbout2.AutoSize = true;
			lblAbout2.Location = new Point(30, 109);
			lblAbout2.Name = "lblAbout2";
			lblAbout2.Size = new Size(59, 12);
			lblAbout2.TabIndex = 15;
			lblAbout2.Text = "官方网站:";
			llUrl.AutoSize = true;
			llUrl.LinkColor = Color.Navy;
			llUrl.Location = new Point(95, 109);
			llUrl.Name = "llUrl";
			llUrl.Size = new Size(107, 12);
			llUrl.TabIndex = 14;
			llUrl.TabStop = true;
			llUrl.Text = "http://{ViewSite}";
			llUrl.LinkClicked += llUrl_LinkClicked;
			closeTimer.Enabled = true;
			closeTimer.Interval = 1000;
			closeTimer.Tag = "60";
			closeTimer.Tick += closeTimer_Tick;
			AutoScaleDimensions = new SizeF(6f, 12f);
			AutoScaleMode = AutoScaleMode.Font;
			ClientSize = new Size(468, 139);
			Controls.Add(lblAbout2);
			Controls.Add(llUrl);
			Controls.Add(btnClose);
			Controls.Add(pictureBox1);
			Controls.Add(lblInfo);
			FormBorderStyle = FormBorderStyle.FixedSingle;
			Icon = (Icon)resources.GetObject("$this.Icon");
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "ifrmPirate";
			StartPosition = FormStartPosition.CenterScreen;
			Text = "提示";
			FormClosing += AboutForm_FormClosing;
			Load += AboutForm_Load;
			((ISupportInitialize)pictureBox1).EndInit();
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
