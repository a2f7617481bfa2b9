using System;
using System.Windows.Forms;
using TrialPreview;

namespace App.Interop
{
    /// <summary>
    /// The trial of an unactivated copy: shows the trial notice, and ends the program after it
    /// when the expiry has passed.
    /// </summary>
    internal class TrialRecord
    {
        private readonly DateTime expiry;

        private readonly Timer noticeTimer = new Timer();

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal TrialRecord(DateTime expiry)
        {
            this.expiry = expiry;
            // The notice waits for the message loop: its "激活为正版" button opens the activation
            // window, which reads MainProgram.UpdateService, set only once the LicenseManager that
            // builds this record is made.
            noticeTimer.Interval = 100;
            noticeTimer.Tick += OnNoticeTick;
            noticeTimer.Enabled = true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnNoticeTick(object sender, EventArgs e)
        {
            noticeTimer.Enabled = false;
            new PreviewForm().ShowDialog();
            if (expiry < DateTime.Now)
            {
                Application.Exit();
            }
        }
    }
}
