using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;

namespace AppUpdater{
public class UpdateDialog : Form
{
	public SoftwareUpdate2.UpdateChecker2 Updater;
	private IContainer components = null;
	private Label label1;
	private PictureBox pictureBox1;
	private Button button2;
	private Button button1;
	private Button button3;

	public UpdateDialog()
	{
		this.InitializeComponent();
	}
	/// <summary>
	/// Swaps the single close button for the postpone and start-upgrade pair.
	/// </summary>
	public void ShowUpdateOptions()
	{
		button2.Visible = true;
		button3.Visible = true;
		button1.Visible = false;
	}
	public void SetStatusText(int mode, string message)
	{
		// Called from worker threads; the label may only be changed on the UI thread, hence
		// Invoke.
		if (this.InvokeRequired)
		{
			this.Invoke(new MethodInvoker(() => label1.Text = message));
		}
		else
		{
			label1.Text = message;
		}
		// Mode 1 closes the dialog after the message is set, on the UI thread too; any other value
		// leaves it open.
		if (mode == 1)
		{
			this.Invoke(new MethodInvoker(this.Close));
		}
	}
	private void UpdateDialog_Load(object sender, EventArgs e)
	{
		this.Icon = AppInfo.UpdateChecker2.AppIcon;
		this.Text = AppInfo.UpdateChecker2.SoftName + " " + this.Text;
	}
	private void UpdateLabel(string str)
	{
		string str2 = str;
		if (this.InvokeRequired)
		{
			this.Invoke(new MethodInvoker(() => label1.Text = str2));
		}
		else
		{
			label1.Text = str2;
		}
	}
	private void runAs(string str1, string str2)
	{
		// Major version above 5 means Vista or later, where the "RunAs" verb brings up the
		// elevation prompt; older systems start the program without it.
		if (Environment.OSVersion.Version.Major > 5)
		{
			ProcessStartInfo startInfo = new ProcessStartInfo();
			startInfo.FileName = str1;
			startInfo.Arguments = str2;
			// The Verb is only honoured through the shell, so UseShellExecute must stay true.
			startInfo.UseShellExecute = true;
			startInfo.Verb = "RunAs";
			Process process = new Process();
			process.StartInfo = startInfo;
			process.Start();
			return;
		}
		Process.Start(str1, str2);
	}
	private void button1_Click(object sender, EventArgs e)
	{
		this.Close();
	}
	private void button2_Click(object sender, EventArgs e)
	{
		this.Close();
	}
	private void button3_Click(object sender, EventArgs e)
	{
		this.Updater.RunUpdater();
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}
	private void InitializeComponent()
	{
		ComponentResourceManager resources = new ComponentResourceManager(typeof(UpdateDialog));
		label1 = new Label();
		pictureBox1 = new PictureBox();
		button2 = new Button();
		button1 = new Button();
		button3 = new Button();
		((ISupportInitialize)pictureBox1).BeginInit();
		SuspendLayout();

		// label1
		label1.Location = new Point(104, 29);
		label1.Name = "lblInfo";
		label1.Size = new Size(331, 26);
		label1.TabIndex = 0;
		label1.Text = "软件发现有新版本，是否现在开始升级？";
		label1.TextAlign = ContentAlignment.MiddleCenter;

		// pictureBox1
		pictureBox1.Image = (Image)resources.GetObject("pbIcon.Image");
		pictureBox1.Location = new Point(38, 29);
		pictureBox1.Name = "pbIcon";
		pictureBox1.Size = new Size(60, 59);
		pictureBox1.SizeMode = PictureBoxSizeMode.StretchImage;
		pictureBox1.TabIndex = 1;
		pictureBox1.TabStop = false;

		// button1 (确定)
		button1.Location = new Point(278, 82);
		button1.Name = "btnOk";
		button1.Size = new Size(95, 23);
		button1.TabIndex = 1;
		button1.Text = "确 定";
		button1.UseVisualStyleBackColor = true;
		button1.Click += new EventHandler(button1_Click);

		// button2 (取消/暂不升级)
		button2.Location = new Point(159, 82);
		button2.Name = "btnCancel";
		button2.Size = new Size(94, 23);
		button2.TabIndex = 3;
		button2.Text = "暂不升级";
		button2.UseVisualStyleBackColor = true;
		button2.Visible = false;
		button2.Click += new EventHandler(button2_Click);

		// button3 (开始升级)
		button3.Location = new Point(287, 82);
		button3.Name = "btnUpdate";
		button3.Size = new Size(109, 23);
		button3.TabIndex = 2;
		button3.Text = "开始升级";
		button3.UseVisualStyleBackColor = true;
		button3.Visible = false;
		button3.Click += new EventHandler(button3_Click);

		// main form
		ClientSize = new Size(450, 131);
		Controls.Add(this.button1);
		Controls.Add(this.button2);
		Controls.Add(this.pictureBox1);
		Controls.Add(this.label1);
		Controls.Add(this.button3);
		FormBorderStyle = FormBorderStyle.FixedDialog;
		MaximizeBox = false;
		MinimizeBox = false;
		Name = "UpdaFm";
		StartPosition = FormStartPosition.CenterParent;
		Text = "检查更新";
		Load += new EventHandler(this.UpdateDialog_Load);
		((ISupportInitialize)pictureBox1).EndInit();
		ResumeLayout(false);
	}
}
}
