namespace App.Logging
{
    partial class LogViewerControl
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ListView ctlLogBox;
        private System.Windows.Forms.ImageList imgs;
        private System.Windows.Forms.ColumnHeader logIcon;
        private System.Windows.Forms.ColumnHeader logTime;
        private System.Windows.Forms.ColumnHeader logValue;
        private System.Windows.Forms.SaveFileDialog sfdLogExport;
        private System.Windows.Forms.ToolStripMenuItem cmsLogCopy;
        private System.Windows.Forms.ToolStripMenuItem cmsLogSave;
        private System.Windows.Forms.ToolStripMenuItem cmsLogClear;
        public System.Windows.Forms.ContextMenuStrip LogContextMenu;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LogViewerControl));
            this.ctlLogBox = new System.Windows.Forms.ListView();
            this.logIcon = new System.Windows.Forms.ColumnHeader();
            this.logTime = new System.Windows.Forms.ColumnHeader();
            this.logValue = new System.Windows.Forms.ColumnHeader();
            this.imgs = new System.Windows.Forms.ImageList(this.components);
            this.sfdLogExport = new System.Windows.Forms.SaveFileDialog();
            this.LogContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.cmsLogCopy = new System.Windows.Forms.ToolStripMenuItem();
            this.cmsLogSave = new System.Windows.Forms.ToolStripMenuItem();
            this.cmsLogClear = new System.Windows.Forms.ToolStripMenuItem();
            this.LogContextMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // ctlLogBox
            // 
            this.ctlLogBox.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.logIcon,
            this.logTime,
            this.logValue});
            this.ctlLogBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ctlLogBox.FullRowSelect = true;
            this.ctlLogBox.GridLines = true;
            this.ctlLogBox.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.ctlLogBox.Location = new System.Drawing.Point(0, 0);
            this.ctlLogBox.MultiSelect = false;
            this.ctlLogBox.Name = "logs";
            this.ctlLogBox.Size = new System.Drawing.Size(245, 164);
            this.ctlLogBox.SmallImageList = this.imgs;
            this.ctlLogBox.TabIndex = 0;
            this.ctlLogBox.UseCompatibleStateImageBehavior = false;
            this.ctlLogBox.View = System.Windows.Forms.View.Details;
            this.ctlLogBox.SelectedIndexChanged += new System.EventHandler(this.ctlLogBox_SelectedIndexChanged);
            this.ctlLogBox.SizeChanged += new System.EventHandler(this.ctlLogBox_Resize);
            // 
            // logIcon
            // 
            this.logIcon.Text = "";
            this.logIcon.Width = 24;
            // 
            // logTime
            // 
            this.logTime.Text = "时间";
            this.logTime.Width = 100;
            // 
            // logValue
            // 
            this.logValue.Text = "日志";
            this.logValue.Width = 100;
            // 
            // imgs
            // 
            this.imgs.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgs.ImageStream")));
            this.imgs.TransparentColor = System.Drawing.Color.Transparent;
            this.imgs.Images.SetKeyName(0, "a1");
            this.imgs.Images.SetKeyName(1, "a2");
            this.imgs.Images.SetKeyName(2, "a3");
            this.imgs.Images.SetKeyName(3, "b1");
            this.imgs.Images.SetKeyName(4, "b2");
            this.imgs.Images.SetKeyName(5, "b3");
            this.imgs.Images.SetKeyName(6, "b4");
            this.imgs.Images.SetKeyName(7, "c1");
            this.imgs.Images.SetKeyName(8, "c2");
            this.imgs.Images.SetKeyName(9, "c3");
            // 
            // sfdLogExport
            // 
            this.sfdLogExport.FileName = "日志.txt";
            this.sfdLogExport.Filter = "文本文件|*.txt";
            // 
            // cmsLog
            // 
            this.LogContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cmsLogCopy,
            this.cmsLogSave,
            this.cmsLogClear});
            this.LogContextMenu.Name = "cmsLog";
            this.LogContextMenu.Size = new System.Drawing.Size(173, 70);
            // 
            // cmsLog_1
            // 
            this.cmsLogCopy.Name = "cmsLog_1";
            this.cmsLogCopy.Size = new System.Drawing.Size(172, 22);
            this.cmsLogCopy.Text = "保存日志到剪切板";
            this.cmsLogCopy.Click += new System.EventHandler(this.cmsLogCopy_Click);
            // 
            // cmsLog_2
            // 
            this.cmsLogSave.Name = "cmsLog_2";
            this.cmsLogSave.Size = new System.Drawing.Size(172, 22);
            this.cmsLogSave.Text = "保存日志到文件";
            this.cmsLogSave.Click += new System.EventHandler(this.cmsLogSave_Click);
            // 
            // cmsLog_3
            // 
            this.cmsLogClear.Name = "cmsLog_3";
            this.cmsLogClear.Size = new System.Drawing.Size(172, 22);
            this.cmsLogClear.Text = "清理现有日志";
            this.cmsLogClear.Click += new System.EventHandler(this.cmsLogClear_Click);
            // 
            // CtlLogBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ctlLogBox);
            this.Name = "CtlLogBox";
            this.Size = new System.Drawing.Size(245, 164);
            this.Load += new System.EventHandler(this.CtlLogBox_Load);
            this.LogContextMenu.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
