/*
 * Shows a fixed-size dialog where the user types feedback or an error report and posts it to an
 * update server. The caller calls BeginFeedback first, which picks the prompt for the given type
 * and stores that type. The Load handler then adds the software name to the title. The submit
 * handler sends the trimmed text with the stored type, and the form closes only when the post
 * succeeds or the user declines.
 */
using System;
using System.Windows.Forms;

namespace SoftwareFeedback
{
    public class FeedbackForm : Form
    {
        /// <summary>
        /// Set only by BeginFeedback and sent as the type query value. It stays 0 if BeginFeedback
        /// is never called.
        /// </summary>
        int feedbackType;

        public FeedbackForm()
        {	
        	InitializeComponent();
        }
        
		public void ShowPrompt(string title, string info, string text)
		{
            lInfo.Text = info;
            txtRet.Text = text;
            this.Text = title;
        	
		}
		/// <summary>
		/// Types 2, 1 and -1 each get their own title and prompt. Any other value keeps the
		/// designer placeholders and the old text, but that type is still stored and sent.
		/// </summary>
		public void BeginFeedback(int type, string text)
		{
			string errorInfo;

        	if(type == 2)
        	{
            	this.ShowPrompt("新软件需求", "您需要什么软件而这些软件我们没有,您可以从这里提交开发商." + "\r\n" + "\r\n" +
			        		"这些建议我们会集中整理，如需求用户反馈的较多的软件，我们会优先开发。" + "\r\n" + "\r\n" +
			        		"这种反馈是单向的,因为我们没有收集您的其他数据,不知道您是哪个客户.也无法与您联系。", text);
			}
        	else if(type == 1)
        	{
			    this.ShowPrompt("本软件建议反馈", "本软件哪些地方不尽人意,或是您需要的某些功能,您可以从这里提交开发商." + "\r\n" + "\r\n" +
			        		"这些建议我们会集中整理,如某些功能需求用户反馈的较多,我们会优先开发。" + "\r\n" + "\r\n" +
			        		"这种反馈是匿名的,没有收集您的其他数据.也无法与您联系。", text);

        	}
        	else if(type == -1)
        	{
            	errorInfo = "您当前软件在运行时出现了一个错误,以下是错误的详细信息." + "\r\n" + "\r\n";
            	errorInfo = errorInfo + "请您提交此错误给开发商,我们将分析这些提交的错误,对软件进行改进.";
			    this.ShowPrompt("错误反馈机制.", errorInfo, text);
        	}
        	btnRet.Focus();
        	
        	feedbackType = type;        	
        	
		}

        /// <summary>
        /// Load fires on first show, so a title set before then gets the software-name suffix and
        /// one set later does not.
        /// </summary>
        void FeedbackForm_Load(object sender, EventArgs e)
        {
            this.Text = this.Text + " - " + AppInfo.UpdateChecker2.SoftName;
        }

        void BtnNo_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        void BtnRet_Click(object sender, EventArgs e)
        {
        	// Trimming writes the cleaned text back, so whitespace-only input counts as empty and
        	// nothing is sent.
        	txtRet.Text = txtRet.Text.Trim();
        	if(txtRet.Text == "")
        	{
        		MessageBox.Show("没有填写要提交的内容,请先填写内容.");
            	return ;
        	}

            lRet.Visible = true;
            string serverUrl = AppInfo.UpdateChecker2.GetServerUrl();
            // An empty server URL skips the request and reports the same failure text as an
            // unreachable server.
            if(serverUrl != "")
            {
                String productName;
                String runtimeVersion;
                runtimeVersion = "Net4.5 CV";
                productName = System.Windows.Forms.Application.ProductName;
                String productVersion = System.Windows.Forms.Application.ProductVersion;

                var url = serverUrl + "soft_update.aspx?cz=ret" + "&type=" + feedbackType + "&pname=" + Uri.EscapeDataString(productName) + "&ver1=" + Uri.EscapeDataString(productVersion) + "&ver2=" + runtimeVersion;

                // Product name and version are escaped in the query string, and the body is
                // form-encoded as a single "text" field. A post that gets no reply counts as failed.
                var ret = new WebFetch.TextHttpClient(System.Text.Encoding.UTF8).Post(url, "text=" + Uri.EscapeDataString(txtRet.Text));
                // The success message is compared again below to decide whether to close, so both
                // copies must stay identical.
                lRet.Text = ret.Position == 1 ? "已经成功提交给了服务器." : "无法连接到服务器.";
            }
            else
            {
            	lRet.Text = "无法连接到服务器.";
            }

            // A failure stays shown, with the text kept for another try; a sent text closes the form.
            if (lRet.Text != "已经成功提交给了服务器.") return;
            lRet.Visible = false;
            this.Close();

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
		/// lRet starts hidden over the text box area and is shown while a submission runs or after
		/// it fails.
		/// </summary>
		void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FeedbackForm));
			this.txtRet = new System.Windows.Forms.TextBox();
			this.btnRet = new System.Windows.Forms.Button();
			this.btnNo = new System.Windows.Forms.Button();
			this.lInfo = new System.Windows.Forms.Label();
			this.lRet = new System.Windows.Forms.Label();
			this.pbIcon = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.pbIcon)).BeginInit();
			this.SuspendLayout();
			// 
			// txtRet
			// 
			this.txtRet.ImeMode = System.Windows.Forms.ImeMode.On;
			this.txtRet.Location = new System.Drawing.Point(15, 94);
			this.txtRet.Multiline = true;
			this.txtRet.Name = "txtRet";
			this.txtRet.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtRet.Size = new System.Drawing.Size(508, 170);
			this.txtRet.TabIndex = 0;
			// 
			// btnRet
			// 
			this.btnRet.Location = new System.Drawing.Point(232, 284);
			this.btnRet.Name = "btnRet";
			this.btnRet.Size = new System.Drawing.Size(241, 23);
			this.btnRet.TabIndex = 1;
			this.btnRet.Text = "提交此信息给软件开发商";
			this.btnRet.UseVisualStyleBackColor = true;
			this.btnRet.Click += new System.EventHandler(this.BtnRet_Click);
			// 
			// btnNo
			// 
			this.btnNo.Location = new System.Drawing.Point(96, 284);
			this.btnNo.Name = "btnNo";
			this.btnNo.Size = new System.Drawing.Size(75, 23);
			this.btnNo.TabIndex = 2;
			this.btnNo.Text = "不提交";
			this.btnNo.UseVisualStyleBackColor = true;
			this.btnNo.Click += new System.EventHandler(this.BtnNo_Click);
			// 
			// lInfo
			// 
			this.lInfo.Location = new System.Drawing.Point(89, 9);
			this.lInfo.Name = "lInfo";
			this.lInfo.Size = new System.Drawing.Size(456, 79);
			this.lInfo.TabIndex = 3;
			this.lInfo.Text = "........";
			this.lInfo.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// pbIcon
			// 
			this.pbIcon.Image = ((System.Drawing.Image)(resources.GetObject("pbIcon.Image")));
			this.pbIcon.Location = new System.Drawing.Point(19, 16);
			this.pbIcon.Name = "pbIcon";
			this.pbIcon.Size = new System.Drawing.Size(64, 64);
			this.pbIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pbIcon.TabIndex = 5;
			this.pbIcon.TabStop = false;
			// 
			// lRet
			// 
			this.lRet.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.lRet.Location = new System.Drawing.Point(144, 157);
			this.lRet.Name = "lRet";
			this.lRet.Size = new System.Drawing.Size(232, 36);
			this.lRet.TabIndex = 4;
			this.lRet.Text = "正在将信息提交给服务器....";
			this.lRet.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.lRet.Visible = false;
			// 
			// FeedbackForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(543, 329);
			this.Controls.Add(this.pbIcon);
			this.Controls.Add(this.lRet);
			this.Controls.Add(this.lInfo);
			this.Controls.Add(this.btnNo);
			this.Controls.Add(this.btnRet);
			this.Controls.Add(this.txtRet);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RetuFm";
			this.Text = "RetuFm";
			this.Load += new System.EventHandler(this.FeedbackForm_Load);
			((System.ComponentModel.ISupportInitialize)(this.pbIcon)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TextBox txtRet;
		private System.Windows.Forms.Button btnRet;
		private System.Windows.Forms.Button btnNo;
		private System.Windows.Forms.Label lInfo;
		private System.Windows.Forms.PictureBox pbIcon;
		private System.Windows.Forms.Label lRet;
	}
}
