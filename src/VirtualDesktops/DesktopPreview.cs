/*
 * A clickable tile for one desktop, made of a picture box and a caption. SetDesktop sets the
 * caption: id "0" is labelled as the main desktop and any other id as a virtual desktop with its
 * number.
 */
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
        internal PictureBox pbPreview;
        internal Desktop Desktop;
        private Label lblId;

        public DesktopPreview()
        {
            InitializeComponent();
        }

        internal void SetDesktop(Desktop desktop)
        {
            Desktop = desktop;
            lblId.Text = desktop.DesktopId == "0" ? "主桌面" : "虚拟桌面" + desktop.DesktopId;
        }

        private void OnPreviewClick(object sender, EventArgs e)
        {
            // SetDesktop must run before any click, since Desktop is null until then. The thread
            // desktop only moves when the switch succeeded.
            if (NativeDesktop.SwitchDesktop(Desktop.Handle))
            {
                NativeDesktop.SetThreadDesktop(Desktop.Handle);
            }
        }

        private void InitializeComponent()
        {
            pbPreview = new PictureBox();
            lblId = new Label();
            SuspendLayout();

            pbPreview.Cursor = Cursors.Hand;
            pbPreview.Location = new Point(3, 3);
            pbPreview.Name = "pbPreview";
            pbPreview.Size = new Size(112, 84);
            pbPreview.SizeMode = PictureBoxSizeMode.StretchImage;
            pbPreview.TabIndex = 0;
            pbPreview.Click += new EventHandler(OnPreviewClick);

            lblId.Location = new Point(3, 90);
            lblId.Name = "lblId";
            lblId.Size = new Size(112, 16);
            lblId.TabIndex = 1;
            lblId.TextAlign = ContentAlignment.MiddleCenter;

            Controls.Add(pbPreview);
            Controls.Add(lblId);
            Name = "DesktopPreview";
            Size = new Size(118, 108);
            Click += new EventHandler(OnPreviewClick);
            ResumeLayout(false);
        }
    }
}
