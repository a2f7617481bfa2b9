/*
 * Offers a choice between two activation dialogs in a fixed-size window whose title gains the
 * software name on load; each button opens its dialog modally, then closes this chooser.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;


namespace Activation
{
	public class ActivationChoiceForm : Form
	{
		private IContainer components;
		
		private Button btnSn;
		private Button btnTxz;
		private Label label1;
		public ActivationChoiceForm()
		{
			InitializeComponent();
		}
		
		
		
		private void ActivationChoiceForm_Load(object sender, EventArgs e)
		{
			Text = Text + " - " + AppInfo.UpdateChecker2.SoftName;
		}
		
		private void btnSn_Click(object sender, EventArgs e)
		{
			new App.Dialogs.ActivationForm().ShowDialog();
			// Runs only after the modal dialog returns, so the chooser stays open behind it until
			// then.
			Close();
		}
		
		private void btnTxz_Click(object sender, EventArgs e)
		{
			new ActivationUi.ActivationForm().ShowDialog();
			Close();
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
			ComponentResourceManager resources = new ComponentResourceManager(typeof(ActivationChoiceForm));
			btnSn = new Button();
			btnTxz = new Button();
			label1 = new Label();
			SuspendLayout();
			//
			// btnSn
			//
			btnSn.Image = (Image)resources.GetObject("btnSn.Image");
			btnSn.ImageAlign = ContentAlignment.MiddleLeft;
			btnSn.Location = new Point(81, 40);
			btnSn.Name = "btnSn";
			btnSn.Size = new Size(151, 49);
			btnSn.TabIndex = 0;
			btnSn.TabStop = false;
			btnSn.Text = "序列号方式";
			btnSn.UseVisualStyleBackColor = true;
			btnSn.Click += new EventHandler(btnSn_Click);
			//
			// btnTxz
			//
			btnTxz.Image = (Image)resources.GetObject("btnTxz.Image");
			btnTxz.ImageAlign = ContentAlignment.MiddleLeft;
			btnTxz.Location = new Point(265, 40);
			btnTxz.Name = "btnTxz";
			btnTxz.Size = new Size(148, 49);
			btnTxz.TabIndex = 0;
			btnTxz.TabStop = false;
			btnTxz.Text = " 通行证方式";
			btnTxz.UseVisualStyleBackColor = true;
			btnTxz.Click += new EventHandler(btnTxz_Click);
			//
			// label1
			//
			label1.AutoSize = true;
			label1.Enabled = false;
			label1.Location = new Point(88, 114);
			label1.Name = "label1";
			label1.Size = new Size(311, 12);
			label1.TabIndex = 3;
			label1.Text = "推荐使用灵活多用的通行证方式.序列号只能一台电脑使用";
			//
			// ifrmActSel
			//
			AutoScaleDimensions = new SizeF(6f, 12f);
			AutoScaleMode = AutoScaleMode.Font;
			ClientSize = new Size(490, 177);
			Controls.Add(label1);
			Controls.Add(btnTxz);
			Controls.Add(btnSn);
			FormBorderStyle = FormBorderStyle.FixedSingle;
			Icon = (Icon)resources.GetObject("$this.Icon");
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "ifrmActSel";
			StartPosition = FormStartPosition.CenterScreen;
			Text = "选择激活方式";
			Load += new EventHandler(ActivationChoiceForm_Load);
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
