/*
 * Builds a short bottom-anchored strip with two links and a right-aligned label. One link asks the
 * main program to check for updates and the other opens its startup form. On load, the label is
 * filled with an optional license label and the application version.
 */
namespace UpdateNotifier {
    using System;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    
    public class UpdateCheckPanel : System.Windows.Forms.UserControl {

        private System.ComponentModel.IContainer components;
        
        private System.Windows.Forms.LinkLabel btnSn;

        private System.Windows.Forms.LinkLabel btnUpdate;

        private System.Windows.Forms.Label lblCopy;
        
        private System.Windows.Forms.ToolTip toolTip;
        
        public UpdateCheckPanel() {
            this.InitializeComponent();
        }
        
        private void UpdateCheckPanel_Load(object sender, System.EventArgs e) {
            // When the product name contains "Microsoft", the label keeps its placeholder text and
            // no license or version lookup runs.
            if (System.Windows.Forms.Application.ProductName.IndexOf("Microsoft") > -1) {
                return;
            }
            ShowVersionInfo();
        }

        private void ShowVersionInfo() {
            string text = "";
            // Only a nonzero mode prepends the license label, so with label X and version 1.2 the
            // text is "(X)", two spaces, the version caption, then 1.2.
            if (App.Config.FeatureFlags.Mode != 0) {
                App.Models.ModelBase model = App.Data.MainProgram.UpdateService.GetLicenseInfo();
                text = string.Concat(text, "(", model.Label, ")");
            }
            text = string.Concat(text, "  当前版本:", AppInfo.UpdateChecker2.AppVersion);
            lblCopy.Text = text;
        }

        private void btnUpdate_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e) {
            App.Data.MainProgram.UpdateCheck.CheckForUpdate(true);
        }

        private void btnSn_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e) {
            App.Data.MainProgram.ShowStartupForm();
        }
        
        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing) {
            // components owns the tooltip, so disposing it releases that too.
            if (disposing && (this.components != null)) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        #region 组件设计器生成的代码

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.btnSn = new System.Windows.Forms.LinkLabel();
            this.btnUpdate = new System.Windows.Forms.LinkLabel();
            this.lblCopy = new System.Windows.Forms.Label();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();

            this.btnSn.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.btnSn.AutoSize = true;
            this.btnSn.LinkColor = System.Drawing.Color.Navy;
            this.btnSn.Location = new System.Drawing.Point(73, 4);
            this.btnSn.Name = "btnSn";
            this.btnSn.Size = new System.Drawing.Size(53, 12);
            this.btnSn.TabIndex = 51;
            this.btnSn.TabStop = true;
            this.btnSn.Text = "正版激活";
            this.toolTip.SetToolTip(this.btnSn, "通过这里把本软件激活为正版");
            this.btnSn.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.btnSn_LinkClicked);

            this.btnUpdate.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.btnUpdate.AutoSize = true;
            this.btnUpdate.LinkColor = System.Drawing.Color.Navy;
            this.btnUpdate.Location = new System.Drawing.Point(2, 4);
            this.btnUpdate.Name = "btnUpdate";
            this.btnUpdate.Size = new System.Drawing.Size(65, 12);
            this.btnUpdate.TabIndex = 50;
            this.btnUpdate.TabStop = true;
            this.btnUpdate.Text = "检查更新版";
            this.toolTip.SetToolTip(this.btnUpdate, "立即连接到更新服务器,检查是否有新版本.");
            this.btnUpdate.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.btnUpdate_LinkClicked);

            this.lblCopy.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.lblCopy.Location = new System.Drawing.Point(132, 2);
            this.lblCopy.Name = "lblCopy";
            this.lblCopy.Size = new System.Drawing.Size(434, 17);
            this.lblCopy.TabIndex = 49;
            this.lblCopy.Text = "Ver:0.0.0";
            this.lblCopy.TextAlign = System.Drawing.ContentAlignment.MiddleRight;

            this.toolTip.AutoPopDelay = 5000;
            this.toolTip.InitialDelay = 1;
            this.toolTip.IsBalloon = true;
            this.toolTip.ReshowDelay = 100;

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnSn);
            this.Controls.Add(this.lblCopy);
            this.Controls.Add(this.btnUpdate);
            this.Name = "TelbezoDownBar";
            this.Size = new System.Drawing.Size(569, 20);
            this.Load += new System.EventHandler(this.UpdateCheckPanel_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
