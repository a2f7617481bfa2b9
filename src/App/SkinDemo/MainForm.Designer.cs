namespace App.SkinDemo
{
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    internal partial class MainForm : Form
    {
        private IContainer components;
        private ToolStrip skinToolStrip;
        private Label defaultLabel;

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MainForm));
            this.skinToolStrip = new ToolStrip();
            this.defaultLabel = new Label();
            base.SuspendLayout();
            this.skinToolStrip.AutoSize = false;
            this.skinToolStrip.Dock = DockStyle.None;
            this.skinToolStrip.ImageScalingSize = new Size(0x7d, 0x5b);
            this.skinToolStrip.LayoutStyle = ToolStripLayoutStyle.Flow;
            this.skinToolStrip.Location = new Point(0x16, 0x12);
            this.skinToolStrip.Name = "tsDef";
            this.skinToolStrip.Size = new Size(660, 0xca);
            this.skinToolStrip.TabIndex = 2;
            this.skinToolStrip.ItemClicked += new ToolStripItemClickedEventHandler(this.OnSkinItemClicked);
            this.defaultLabel.BorderStyle = BorderStyle.FixedSingle;
            this.defaultLabel.Location = new Point(540, 0x77);
            this.defaultLabel.Name = "lDefault";
            this.defaultLabel.Size = new Size(0x81, 0x5b);
            this.defaultLabel.TabIndex = 4;
            this.defaultLabel.Text = "操作系统\r\n\r\n默认外观";
            this.defaultLabel.TextAlign = ContentAlignment.MiddleCenter;
            this.defaultLabel.Click += new System.EventHandler(this.OnDefaultLabelClick);
            this.defaultLabel.MouseEnter += new System.EventHandler(this.OnDefaultLabelMouseEnter);
            this.defaultLabel.MouseLeave += new System.EventHandler(this.OnDefaultLabelMouseLeave);
            this.AutoScaleDimensions = new SizeF(6f, 12f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(0x2c0, 0xf2);
            base.Controls.Add(this.defaultLabel);
            base.Controls.Add(this.skinToolStrip);
            base.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Icon = (Icon) resources.GetObject("$this.Icon");
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            base.Name = "SkinFm";
            base.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "更换显示外观";
            this.Load += new System.EventHandler(this.OnFormLoad);
            base.ResumeLayout(false);
        }
    }
}
