/*
 * Activates the software by binding a pass user name and password on the server, and shows the
 * current licence state on load. ActivationForm_Load reads the licence info from
 * MainProgram.UpdateService to pick the status image and text. The activate button sends the
 * trimmed name and password to LicenseActivator, and HandleActivationResult acts on the returned
 * Position and Title. A success saves the Title as the key and starts exitTimer, which quits the
 * application.
 */
using telraRen.Cow.Properties;
using ActivationOutcomes;
using App.Data;
using App.Models;
using AppInfo;
using HelpViewer;
using SoftwareActivation;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
namespace ActivationUi
{
    internal class ActivationForm : Form
    {
        IContainer components;
        /// <summary>
        /// Starts disabled and is enabled only after a successful activation; its first tick ends
        /// the application.
        /// </summary>
        Timer exitTimer;
        Label infoLabel;
        Button activateButton;
        TextBox passwordTextBox;
        TextBox userTextBox;
        Label passwordLabel;
        Label userLabel;
        PictureBox iconPicture;
        PictureBox statusPicture;
        Button helpButton;
        ToolTip toolTip;
        internal ActivationForm()
        {
            this.InitializeComponent();
        }
        void ActivationForm_Load(object sender, EventArgs e)
        {
            Text = Text + " - " + UpdateChecker2.SoftName;
            ModelBase info = MainProgram.UpdateService.GetLicenseInfo();
            // Any Position other than 1 counts as not activated, and the designer's default info
            // text is left in place.
            if (info.Position != 1)
            {
                statusPicture.Image = Resources.ActionNoBitmap();
                return;
            }
            statusPicture.Image = Resources.ActionYesBitmap();
            string key = MainProgram.UpdateService.ReadKeySegment();
            // A stored segment that is not "KEY" in any letter case is taken as the pass user name
            // and prefilled.
            if (key.ToUpper() != "KEY")
            {
                userTextBox.Text = key;
                infoLabel.Text = info.Label + ",当前激活通行证用户名 (" + key + ")";
                return;
            }
            infoLabel.Text = info.Label + ",当前已通过序列号方式激活.";
        }
        void exitTimer_Tick(object sender, EventArgs e)
        {
            Application.Exit();
        }
        /// <summary>
        /// Position -1 and 0 show the Label as an error, other values besides 1 are ignored.
        /// </summary>
        void HandleActivationResult(TitledModel result)
        {
            if (result.Position == -1)
            {
                MessageBox.Show(result.Label, "", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }
            if (result.Position != 1)
            {
                if (result.Position == 0)
                {
                    MessageBox.Show(result.Label, "", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return;
                }
                return;
            }
            // Position 1 with an empty Title only informs: nothing is saved and the window stays
            // open.
            if (result.Title == "")
            {
                MessageBox.Show(result.Label, "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            MainProgram.UpdateService.SaveKey(result.Title);
            statusPicture.Image = Resources.ActionYesBitmap();
            MessageBox.Show("激活成功.现在将自动关闭,\n\n待下次运行本软件将改为已激活状态.", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            exitTimer.Enabled = true;
        }
        void activateButton_Click(object sender, EventArgs e)
        {
            // Trimmed in place so that a name of only spaces is rejected; the password is sent as
            // typed.
            userTextBox.Text = userTextBox.Text.Trim();
            if (userTextBox.Text != "")
            {
                TitledModel result = new LicenseActivator("").BindToServer(userTextBox.Text, passwordTextBox.Text);
                HandleActivationResult(result);
                return;
            }
            MessageBox.Show("没填写通行证用户名,必须填写通行证的用户名", "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }
        void helpButton_Click(object sender, EventArgs e)
        {
            HelpForm helpForm = new HelpForm();
            string text = UpdateChecker2.GetServerUrl() + "soft_data.aspx?pv=help&pn=shop_txz";
            helpForm.LoadFromUrl("通行证激活相关帮助", text, 350);
            helpForm.Show();
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// iconPicture is hidden under statusPicture at the same spot, so only statusPicture shows
        /// the state.
        /// </summary>
        void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(ActivationForm));
            exitTimer = new Timer(components);
            infoLabel = new Label();
            activateButton = new Button();
            passwordTextBox = new TextBox();
            userTextBox = new TextBox();
            passwordLabel = new Label();
            userLabel = new Label();
            iconPicture = new PictureBox();
            statusPicture = new PictureBox();
            helpButton = new Button();
            toolTip = new ToolTip(components);
            ((ISupportInitialize)iconPicture).BeginInit();
            ((ISupportInitialize)statusPicture).BeginInit();
            SuspendLayout();
            exitTimer.Tick += exitTimer_Tick;
            infoLabel.Location = new Point(41, 116);
            infoLabel.Name = "lInfo";
            infoLabel.Size = new Size(438, 18);
            infoLabel.TabIndex = 106;
            infoLabel.Text = "当前还未激活,请购买后输入通行证用户和密码即可激活.";
            infoLabel.TextAlign = ContentAlignment.MiddleCenter;
            activateButton.Location = new Point(354, 46);
            activateButton.Name = "btnActTxz";
            activateButton.Size = new Size(94, 23);
            activateButton.TabIndex = 4;
            activateButton.Text = "开始激活";
            toolTip.SetToolTip(activateButton, "填写通行证用户和密码后点这里可激活.\r\n没有通行证可参考帮助");
            activateButton.UseVisualStyleBackColor = true;
            activateButton.Click += activateButton_Click;
            passwordTextBox.Location = new Point(216, 78);
            passwordTextBox.Name = "txtPass";
            passwordTextBox.PasswordChar = '*';
            passwordTextBox.Size = new Size(108, 21);
            passwordTextBox.TabIndex = 3;
            userTextBox.Location = new Point(216, 48);
            userTextBox.Name = "txtUser";
            userTextBox.Size = new Size(108, 21);
            userTextBox.TabIndex = 2;
            passwordLabel.AutoSize = true;
            passwordLabel.Location = new Point(145, 81);
            passwordLabel.Name = "lPass";
            passwordLabel.Size = new Size(65, 12);
            passwordLabel.TabIndex = 1;
            passwordLabel.Text = "通行证密码";
            userLabel.AutoSize = true;
            userLabel.Location = new Point(133, 51);
            userLabel.Name = "lUser";
            userLabel.Size = new Size(77, 12);
            userLabel.TabIndex = 0;
            userLabel.Text = "通行证用户名";
            iconPicture.Image = ((Image)componentResourceManager.GetObject("pbIcon0.Image"));
            iconPicture.Location = new Point(46, 37);
            iconPicture.Name = "pbIcon0";
            iconPicture.Size = new Size(64, 64);
            iconPicture.SizeMode = PictureBoxSizeMode.AutoSize;
            iconPicture.TabIndex = 109;
            iconPicture.TabStop = false;
            toolTip.SetToolTip(iconPicture, "当前激活状态\r\n未激活为黑白的\r\n已激活为彩色的");
            iconPicture.Visible = false;
            statusPicture.Location = new Point(46, 37);
            statusPicture.Name = "pbIcon";
            statusPicture.Size = new Size(64, 64);
            statusPicture.SizeMode = PictureBoxSizeMode.AutoSize;
            statusPicture.TabIndex = 110;
            statusPicture.TabStop = false;
            toolTip.SetToolTip(statusPicture, "当前激活状态\r\n未激活为黑白的\r\n已激活为彩色的");
            helpButton.Location = new Point(354, 76);
            helpButton.Name = "btnHelpTxz";
            helpButton.Size = new Size(94, 23);
            helpButton.TabIndex = 111;
            helpButton.Text = "相关帮助";
            toolTip.SetToolTip(helpButton, "关于通行证和激活的相关帮助.\r\n如果您不明白通行证,请参考此帮助.");
            helpButton.UseVisualStyleBackColor = true;
            helpButton.Click += helpButton_Click;
            toolTip.AutoPopDelay = 5000;
            toolTip.InitialDelay = 1;
            toolTip.IsBalloon = true;
            toolTip.ReshowDelay = 100;
            AutoScaleDimensions = new SizeF(6f, 12f);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(528, 187);
            Controls.Add(helpButton);
            Controls.Add(activateButton);
            Controls.Add(statusPicture);
            Controls.Add(passwordTextBox);
            Controls.Add(iconPicture);
            Controls.Add(userTextBox);
            Controls.Add(infoLabel);
            Controls.Add(passwordLabel);
            Controls.Add(userLabel);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            Icon = ((Icon)componentResourceManager.GetObject("$this.Icon"));
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ifrmActTxz";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "正版激活";
            Load += ActivationForm_Load;
            ((ISupportInitialize)iconPicture).EndInit();
            ((ISupportInitialize)statusPicture).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
