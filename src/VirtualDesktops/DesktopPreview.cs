using System;
using System.Drawing;
using System.Windows.Forms;
using Desktops;

namespace VirtualDesktops
{
    /// <summary>
    /// One desktop's preview in the main window: its picture and id; a click switches to it.
    /// </summary>
    internal class DesktopPreview : UserControl
    {
        internal PictureBox ia7wYRRVy;
        internal Desktop LUHNcBuiR;
        private Label lblId;

        public DesktopPreview()
        {
            InitializeComponent();
        }

        internal void fxRUJBLtF(Desktop desktop)
        {
            LUHNcBuiR = desktop;
            lblId.Text = desktop.DesktopId == "0" ? "主桌面" : "虚拟桌面" + desktop.DesktopId;
        }

        private void OnPreviewClick(object sender, EventArgs e)
        {
            if (NativeDesktop.SwitchDesktop(LUHNcBuiR.Handle))
            {
                NativeDesktop.SetThreadDesktop(LUHNcBuiR.Handle);
            }
        }

        private void InitializeComponent()
        {
            ia7wYRRVy = new PictureBox();
            lblId = new Label();
            SuspendLayout();

            ia7wYRRVy.Cursor = Cursors.Hand;
            ia7wYRRVy.Location = new Point(3, 3);
            ia7wYRRVy.Name = "ia7wYRRVy";
            ia7wYRRVy.Size = new Size(112, 84);
            ia7wYRRVy.SizeMode = PictureBoxSizeMode.StretchImage;
            ia7wYRRVy.TabIndex = 0;
            ia7wYRRVy.Click += new EventHandler(OnPreviewClick);

            lblId.Location = new Point(3, 90);
            lblId.Name = "lblId";
            lblId.Size = new Size(112, 16);
            lblId.TabIndex = 1;
            lblId.TextAlign = ContentAlignment.MiddleCenter;

            Controls.Add(ia7wYRRVy);
            Controls.Add(lblId);
            Name = "DesktopPreview";
            Size = new Size(118, 108);
            Click += new EventHandler(OnPreviewClick);
            ResumeLayout(false);
        }
    }
}
