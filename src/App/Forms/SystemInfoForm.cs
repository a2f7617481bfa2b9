/*
 * Shows a fixed-size dialog with details about the application and the machine. The constructor
 * builds the controls, and the Load handler then fills the header label from GetSoftInfo and the
 * text box from GetSystemInfo. GetSystemInfo joins three labelled sections, each built by its own
 * helper; the hardware section ends with network card names read from the registry. The connection
 * button calls TestConnection and reports the result in a message box. The controls created in
 * InitializeComponent are the only state the methods share, so the constructor must run before
 * Load or any click handler.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using App.Models;
using WebFetch;
namespace App.Forms
{
	public class SystemInfoForm : Form
	{
		[System.Diagnostics.DebuggerNonUserCode]
		public SystemInfoForm()
		{
			this.InitializeComponent();
		}
		[System.Diagnostics.DebuggerNonUserCode]
		private void btnClose_Click(object sender, EventArgs e)
		{
			this.Close();
		}
		[System.Diagnostics.DebuggerNonUserCode]
		private void InfoFm_Load(object sender, EventArgs e)
		{
			// Both texts are built once, on Load, so the figures in them (uptime, memory) stay as
			// they were when the form opened.
			this.lSoftInfo.Text = this.GetSoftInfo();
			this.txtInfo.Text = this.GetSystemInfo();
		}
		[System.Diagnostics.DebuggerNonUserCode]
		private void btnConn_Click(object sender, EventArgs e)
		{
			if (this.TestConnection())
			{
				MessageBox.Show("经过网络连接测试,Internet网络连接正常.", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
			else
			{
				MessageBox.Show("连接失败!经过测试Internet网络连接有问题!", "", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}
		[System.Diagnostics.DebuggerNonUserCode]
		private bool TestConnection()
		{
			bool flag = false;
			TextHttpClient client = new TextHttpClient();
			ModelBase model = new ModelBase();
			int num = 0;
			// The second host is tried only when the first does not return Position 1, so at most
			// two requests are made and num ends at 0 or 1.
			model = client.Get("http://www.baidu.com");
			if (model.Position == 1)
			{
				num++;
			}
			else
			{
				model = client.Get("http://www.google.cn");
				if (model.Position == 1)
				{
					num++;
				}
			}
			if (num > 0)
			{
				flag = true;
			}
			return flag;
		}
		[System.Diagnostics.DebuggerNonUserCode]
		internal string GetSystemInfo()
		{
			string text = "";
			// Each section header starts with CRLF, so the report opens with a blank line and
			// every section begins on a fresh line after the previous helper's trailing CRLF.
			text = string.Concat(new object[]
			{
				text,
				"\r\n----[系统基本]------------------------------------------\r\n",
				this.GetOsBaseInfo()
			});
			text = string.Concat(new object[]
			{
				text,
				"\r\n----[系统其他]------------------------------------------\r\n",
				this.GetOsOtherInfo()
			});
			return string.Concat(new object[]
			{
				text,
				"\r\n----[硬件信息]------------------------------------------\r\n",
				this.GetHardwareInfo()
			});
		}
		[System.Diagnostics.DebuggerNonUserCode]
		internal string GetSoftInfo()
		{
			// Holds the first ten pieces of the text; the run path and the user data directory are
			// appended after the Concat, giving five CRLF-terminated lines in all.
			string[] array = new string[11];
			array[0] = "本软件名称:";
			array[1] = AppInfo.UpdateChecker2.SoftName;
			array[2] = "\r\n";
			array[3] = "本软件识标:";
			array[4] = AppInfo.UpdateChecker2.AppProductName;
			array[5] = "\r\n";
			array[6] = "微构架版本:Net4.5 CV\r\n";
			array[7] = "本软件版本:";
			array[8] = AppInfo.UpdateChecker2.AppVersion;
			array[9] = "\r\n";
			array[10] = "软件运行目录:";
			return string.Concat(array) + AppInfo.UpdateChecker2.SoftRunPath + "\r\n" + "用户数据目录:" + AppInfo.UpdateChecker2.DirectoryPath + "\r\n";
		}
		[System.Diagnostics.DebuggerNonUserCode]
		internal string GetOsBaseInfo()
		{
			return string.Concat(new string[]
			{
				"",
				"操作系统:",
				this.GetOsName(),
				"\r\n",
				"字符编码:",
				Encoding.Default.EncodingName,
				"\r\n",
				"运行模式:",
				Environment.OSVersion.Platform.ToString(),
				"\r\n",
				"系统目录:",
				Environment.SystemDirectory,
				"\r\n",
				"当前目录:",
				Environment.CurrentDirectory,
				"\r\n",
				"Net版本:",
				Environment.Version.ToString(),
				"\r\n"
			});
		}
		[System.Diagnostics.DebuggerNonUserCode]
		private string GetOsName()
		{
			// Appends the bitness of the operating system, not of the current process.
			string text = Environment.OSVersion.VersionString;
			if (Environment.Is64BitOperatingSystem)
			{
				text += " 64Bit";
			}
			else
			{
				text += " 32Bit";
			}
			return text;
		}
		[System.Diagnostics.DebuggerNonUserCode]
		internal string GetOsOtherInfo()
		{
			string s = "";
			s = s + "当前用户:" + Environment.UserName + "\r\n";
			s = s + "计算机名:" + Environment.MachineName + "\r\n";
			s = s + "当前的域:" + Environment.UserDomainName + "\r\n";
			s = s + "启动方式:" + SystemInformation.BootMode.ToString() + "\r\n";
			// TickCount is milliseconds since boot, divided with integer truncation: 7,259,000 ms
			// gives 7,259 s, then 120 minutes.
			s = s + "系统运行:" + (Environment.TickCount / 1000 / 60).ToString() + "分钟\r\n";
			// WorkingSet is in bytes; for example, 52,953,088 bytes / 1024 / 1024 truncates to 50,
			// then Convert.ToInt32 narrows it to int.
			s = string.Concat(new object[]
			{
				s,
				"占用峰值:",
				Convert.ToInt32(Environment.WorkingSet / 1024L / 1024L),
				"M\r\n"
			});
			return s;
		}
		[System.Diagnostics.DebuggerNonUserCode]
		internal string GetHardwareInfo()
		{
			return string.Concat(new string[]
			{
				string.Concat(new string[]
				{
					string.Concat(new string[]
					{
						"",
						"处理器数:",
						Environment.ProcessorCount.ToString(),
						"\r\n"
					}),
					"显示器数:",
					SystemInformation.MonitorCount.ToString(),
					"\r\n"
				}),
				"鼠标滚轮:",
				SystemInformation.MouseWheelPresent.ToString(),
				"\r\n",
				"屏幕:",
				SystemInformation.WorkingArea.ToString(),
				"\r\n",
				this.GetNetworkCards()
			});
		}
		[System.Diagnostics.DebuggerNonUserCode]
		internal string GetNetworkCards()
		{
			string text = "";
			// Any exception is swallowed, so the method returns whatever lines were collected
			// before the failure, possibly none.
			try
			{
				// A missing key yields null, and the method then returns an empty string, so the
				// hardware section ends without card lines.
				RegistryKey cardsKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\NetworkCards");
				if (cardsKey != null)
				{
					string[] subKeyNames = cardsKey.GetSubKeyNames();
					for (int i = 0; i < subKeyNames.Length; i++)
					{
						string name = subKeyNames[i];
						RegistryKey cardKey = cardsKey.OpenSubKey(name);
						if (cardKey != null)
						{
							// Cards with no Description value are skipped, and each opened subkey
							// is closed before moving on.
							object description = cardKey.GetValue("Description");
							if (description != null)
							{
								text = text + description.ToString() + "\r\n";
							}
							cardKey.Close();
						}
					}
					cardsKey.Close();
				}
			}
			catch
			{
			}
			return text;
		}
		[System.Diagnostics.DebuggerNonUserCode]
		protected override void Dispose(bool disposing)
		{
			// InitializeComponent never assigns components, so it stays null and this check skips
			// the call.
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}
		[System.Diagnostics.DebuggerStepThrough]
		private void InitializeComponent()
		{
			ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(SystemInfoForm));
			this.btnClose = new Button();
			this.txtInfo = new TextBox();
			this.btnConn = new Button();
			this.label1 = new Label();
			this.pictureBox1 = new PictureBox();
			this.lSoftInfo = new Label();
			((System.ComponentModel.ISupportInitialize)this.pictureBox1).BeginInit();
			base.SuspendLayout();
			this.btnClose.Location = new Point(383, 341);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new Size(93, 23);
			this.btnClose.TabIndex = 13;
			this.btnClose.Text = "关闭";
			this.btnClose.UseVisualStyleBackColor = true;
			this.btnClose.Click += this.btnClose_Click;
			this.txtInfo.ForeColor = Color.DimGray;
			this.txtInfo.Location = new Point(22, 107);
			this.txtInfo.Multiline = true;
			this.txtInfo.Name = "txtInfo";
			this.txtInfo.ScrollBars = ScrollBars.Vertical;
			this.txtInfo.Size = new Size(476, 213);
			this.txtInfo.TabIndex = 14;
			this.btnConn.Location = new Point(29, 340);
			this.btnConn.Name = "btnConn";
			this.btnConn.Size = new Size(139, 23);
			this.btnConn.TabIndex = 16;
			this.btnConn.Text = "测试网络连接";
			this.btnConn.UseVisualStyleBackColor = true;
			this.btnConn.Click += this.btnConn_Click;
			this.label1.AutoSize = true;
			this.label1.Enabled = false;
			this.label1.Location = new Point(174, 346);
			this.label1.Name = "label1";
			this.label1.Size = new Size(149, 12);
			this.label1.TabIndex = 17;
			this.label1.Text = "用于测试是否被防火墙阻挡";
			this.pictureBox1.Image = (Image)componentResourceManager.GetObject("pictureBox1.Image");
			this.pictureBox1.Location = new Point(21, 24);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new Size(64, 64);
			this.pictureBox1.TabIndex = 18;
			this.pictureBox1.TabStop = false;
			this.lSoftInfo.Location = new Point(106, 15);
			this.lSoftInfo.Name = "lSoftInfo";
			this.lSoftInfo.Size = new Size(388, 84);
			this.lSoftInfo.TabIndex = 19;
			this.lSoftInfo.Text = "...";
			this.lSoftInfo.TextAlign = ContentAlignment.MiddleLeft;
			this.AutoScaleDimensions = new SizeF(6f, 12f);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(523, 388);
			this.Controls.Add(this.lSoftInfo);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.btnConn);
			this.Controls.Add(this.txtInfo);
			this.Controls.Add(this.btnClose);
			this.FormBorderStyle = FormBorderStyle.FixedSingle;
			this.Icon = (Icon)componentResourceManager.GetObject("$this.Icon");
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "InfoFm";
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "系统信息";
			base.Load += this.InfoFm_Load;
			((System.ComponentModel.ISupportInitialize)this.pictureBox1).EndInit();
			base.ResumeLayout(false);
			base.PerformLayout();
		}

		private IContainer components;
		private Button btnClose;
		private TextBox txtInfo;
		private Button btnConn;
		private Label label1;
		private PictureBox pictureBox1;
		private Label lSoftInfo;
	}
}
