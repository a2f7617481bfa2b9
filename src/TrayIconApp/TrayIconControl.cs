/*
 * Lets a form minimize to the system tray. ApplyIcon gives the host form and the tray icon the
 * same icon, and the tray tooltip takes the form's title. When the control loads, it starts
 * watching the form's resizes. Minimizing the form hides it, and a balloon tip appears the first
 * time. Clicking the tray icon brings the form back.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TrayIconApp
{
    public class TrayIconControl : UserControl
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public TrayIconControl()
        {
            InitializeComponent();
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ApplyIcon(System.Drawing.Icon icon)
        {
            // The control must already be placed on a form when this is called.
            Form f = this.FindForm();

            f.Icon = icon;

            notifyIcon.Icon = icon;

            notifyIcon.Text = f.Text;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnControlLoad(object sender, EventArgs e)
        {
            // This is wired here rather than in the constructor, because the host form is only
            // known once the control has a parent.
            this.FindForm().SizeChanged += new System.EventHandler(OnFormSizeChanged);
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnFormSizeChanged(object sender, EventArgs e)
        {
            Form f = this.FindForm();

            if (f.WindowState != FormWindowState.Minimized)
            {
                return;
            }

            // Tag acts as a shown-once flag, so any non-null value suppresses later balloon tips.
            if (notifyIcon.Tag == null)
            {
                notifyIcon.Tag = "mined";

                notifyIcon.ShowBalloonTip(500, "提示:已经最小化到了这里.", f.Text, ToolTipIcon.Info);
            }

            // Hiding the form leaves the tray icon as its only entry point.
            f.Visible = false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnTrayClick(object sender, EventArgs e)
        {
            Form f = this.FindForm();

            // Clicks while the form is already open do nothing.
            if (f.WindowState != FormWindowState.Minimized)
            {
                return;
            }

            f.Visible = true;
            f.WindowState = FormWindowState.Normal;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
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
        /// This container owns notifyIcon, so disposing it also disposes the tray icon.
        /// </summary>
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.NotifyIcon notifyIcon;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();

            notifyIcon = new NotifyIcon(components);

            this.SuspendLayout();

            notifyIcon.Visible = true;

            notifyIcon.Click += new System.EventHandler(OnTrayClick);

            this.AutoScaleMode = AutoScaleMode.None;

            this.Name = "CtcFormIcon";

            this.Size = new Size(5, 5);

            this.Load += new System.EventHandler(OnControlLoad);

            this.ResumeLayout(false);
        }
    }
}
