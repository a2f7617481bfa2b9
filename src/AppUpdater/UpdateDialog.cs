/*
 * A dialog that shows update status text and lets the user start or skip an update. It opens with
 * only the OK button; ShowUpdateOptions swaps in the Cancel and Update buttons. Worker threads can
 * call SetStatusText, which passes the label change to the UI thread and closes the dialog for
 * mode 1. The Update button hands off to Updater, so Updater must be set before that button is
 * used.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;

namespace AppUpdater{
public class UpdateDialog : Form
{
	/// <summary>
	/// Must be assigned before btnUpdate_Click runs, because the click calls RunUpdater on it
	/// directly.
	/// </summary>
	public SoftwareUpdate2.UpdateChecker2 Updater;
	private IContainer components = null;
	private Label lblInfo;
	private PictureBox pbIcon;
	private Button btnCancel;
	private Button btnOk;
	private Button btnUpdate;

	public UpdateDialog()
	{
		this.InitializeComponent();
	}
	public void ShowUpdateOptions()
	{
		btnCancel.Visible = true;
		btnUpdate.Visible = true;
		btnOk.Visible = false;
	}
	/// <summary>
	/// Invoke blocks the calling thread until the UI thread has set the text.
	/// </summary>
	public void SetStatusText(int mode, string message)
	{
		if (this.InvokeRequired)
		{
			this.Invoke(new MethodInvoker(() => lblInfo.Text = message));
		}
		else
		{
			lblInfo.Text = message;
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
	private void UpdateLabel(string text)
	{
		if (this.InvokeRequired)
		{
			this.Invoke(new MethodInvoker(() => lblInfo.Text = text));
		}
		else
		{
			lblInfo.Text = text;
		}
	}
	private void RunAs(string fileName, string arguments)
	{
		// On major versions above 5, shell execute with the "RunAs" verb requests elevation; older
		// versions start the process directly.
		if (Environment.OSVersion.Version.Major > 5)
		{
			ProcessStartInfo startInfo = new ProcessStartInfo();
			startInfo.FileName = fileName;
			startInfo.Arguments = arguments;
			startInfo.UseShellExecute = true;
			startInfo.Verb = "RunAs";
			Process process = new Process();
			process.StartInfo = startInfo;
			process.Start();
			return;
		}
		Process.Start(fileName, arguments);
	}
	private void btnOk_Click(object sender, EventArgs e)
	{
		this.Close();
	}
	private void btnCancel_Click(object sender, EventArgs e)
	{
		this.Close();
	}
	private void btnUpdate_Click(object sender, EventArgs e)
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
	/// <summary>
	/// btnOk at x=278 and btnUpdate at x=287 overlap, which is why ShowUpdateOptions hides OK when
	/// it shows Update.
	/// </summary>
	private void InitializeComponent()
	{
		ComponentResourceManager resources = new ComponentResourceManager(typeof(UpdateDialog));
		lblInfo = new Label();
		pbIcon = new PictureBox();
		btnCancel = new Button();
		btnOk = new Button();
		btnUpdate = new Button();
		((ISupportInitialize)pbIcon).BeginInit();
		SuspendLayout();

		// lblInfo
		lblInfo.Location = new Point(104, 29);
		lblInfo.Name = "lblInfo";
		lblInfo.Size = new Size(331, 26);
		lblInfo.TabIndex = 0;
		lblInfo.Text = "软件发现有新版本，是否现在开始升级？";
		lblInfo.TextAlign = ContentAlignment.MiddleCenter;

		// pbIcon
		pbIcon.Image = (Image)resources.GetObject("pbIcon.Image");
		pbIcon.Location = new Point(38, 29);
		pbIcon.Name = "pbIcon";
		pbIcon.Size = new Size(60, 59);
		pbIcon.SizeMode = PictureBoxSizeMode.StretchImage;
		pbIcon.TabIndex = 1;
		pbIcon.TabStop = false;

		// btnOk (确定)
		btnOk.Location = new Point(278, 82);
		btnOk.Name = "btnOk";
		btnOk.Size = new Size(95, 23);
		btnOk.TabIndex = 1;
		btnOk.Text = "确 定";
		btnOk.UseVisualStyleBackColor = true;
		btnOk.Click += new EventHandler(btnOk_Click);

		// btnCancel (取消/暂不升级)
		btnCancel.Location = new Point(159, 82);
		btnCancel.Name = "btnCancel";
		btnCancel.Size = new Size(94, 23);
		btnCancel.TabIndex = 3;
		btnCancel.Text = "暂不升级";
		btnCancel.UseVisualStyleBackColor = true;
		btnCancel.Visible = false;
		btnCancel.Click += new EventHandler(btnCancel_Click);

		// btnUpdate (开始升级)
		btnUpdate.Location = new Point(287, 82);
		btnUpdate.Name = "btnUpdate";
		btnUpdate.Size = new Size(109, 23);
		btnUpdate.TabIndex = 2;
		btnUpdate.Text = "开始升级";
		btnUpdate.UseVisualStyleBackColor = true;
		btnUpdate.Visible = false;
		btnUpdate.Click += new EventHandler(btnUpdate_Click);

		// main form
		ClientSize = new Size(450, 131);
		Controls.Add(this.btnOk);
		Controls.Add(this.btnCancel);
		Controls.Add(this.pbIcon);
		Controls.Add(this.lblInfo);
		Controls.Add(this.btnUpdate);
		FormBorderStyle = FormBorderStyle.FixedDialog;
		MaximizeBox = false;
		MinimizeBox = false;
		Name = "UpdaFm";
		StartPosition = FormStartPosition.CenterParent;
		Text = "检查更新";
		Load += new EventHandler(this.UpdateDialog_Load);
		((ISupportInitialize)pbIcon).EndInit();
		ResumeLayout(false);
	}
}
}
