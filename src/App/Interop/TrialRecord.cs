using System;
using TrialPreview;

namespace App.Interop
{
    /// <summary>
    /// The trial of an unactivated copy: shows the trial notice, and ends the program after it
    /// when the expiry has passed.
    /// </summary>
    internal class TrialRecord
    {
        internal DateTime Expiry;

        internal TrialRecord(DateTime expiry)
        {
            Expiry = expiry;
            new PreviewForm().ShowDialog();
            if (Expiry < DateTime.Now)
            {
                Environment.Exit(0);
            }
        }
    }
}
