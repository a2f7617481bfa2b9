/*
 * Shows a topmost message window that closes itself after a given number of seconds and then exits
 * the application. ShowMessage sets the texts and starts a half-second timer, and each tick
 * advances the progress bar until the count runs out.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AutoCloseDialog
{
    public class CountdownForm : Form
    {
        /// <summary>
        /// Half-second ticks still to run, set to seconds times two to match the 500 ms timer
        /// interval.
        /// </summary>
        private int remainingTicks;

        public CountdownForm()
        {
            InitializeComponent();
        }

        public void ShowMessage(string title, string message, int seconds)
        {
            this.Text = title;
            textLabel.Text = message;
            waitLabel.Text = "将在 " + seconds.ToString() + " 秒后关闭";
            // With zero seconds the timer never starts, so the window stays open until closed by
            // hand.
            if (seconds == 0)
            {
                return;
            }
            remainingTicks = seconds * 2;
            progressBar.Maximum = remainingTicks;
            closeTimer.Enabled = true;
        }

        private void CountdownForm_Load(object sender, EventArgs e)
        {
        }

        private void closeTimer_Tick(object sender, EventArgs e)
        {
            this.remainingTicks--;
            // Closing comes one tick after the bar fills: for 3 seconds, ticks one to six fill it
            // and the seventh closes.
            if (remainingTicks < 0)
            {
                closeTimer.Enabled = false;
                this.Close();
                return;
            }
            progressBar.Value = progressBar.Maximum - remainingTicks;
        }

        private void CountdownForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            Application.Exit();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.textLabel = new System.Windows.Forms.Label();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.waitLabel = new System.Windows.Forms.Label();
            this.closeTimer = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            this.textLabel.Location = new System.Drawing.Point(25, 10);
            this.textLabel.Name = "lText";
            this.textLabel.Size = new System.Drawing.Size(438, 60);
            this.textLabel.TabIndex = 0;
            this.textLabel.Text = "......";
            this.textLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.progressBar.Location = new System.Drawing.Point(36, 82);
            this.progressBar.Name = "pbDef";
            this.progressBar.Size = new System.Drawing.Size(418, 13);
            this.progressBar.TabIndex = 1;
            this.waitLabel.Enabled = false;
            this.waitLabel.Location = new System.Drawing.Point(114, 98);
            this.waitLabel.Name = "lWait";
            this.waitLabel.Size = new System.Drawing.Size(257, 21);
            this.waitLabel.TabIndex = 2;
            this.waitLabel.Text = "......";
            this.waitLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.closeTimer.Interval = 500;
            this.closeTimer.Tick += new System.EventHandler(this.closeTimer_Tick);
            this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 12f);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(489, 134);
            this.Controls.Add(this.waitLabel);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.textLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AfClose";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "AfClose";
            this.TopMost = true;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.CountdownForm_FormClosed);
            this.Load += new System.EventHandler(this.CountdownForm_Load);
            this.ResumeLayout(false);
        }

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label textLabel;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.Label waitLabel;
        private System.Windows.Forms.Timer closeTimer;
    }
}
