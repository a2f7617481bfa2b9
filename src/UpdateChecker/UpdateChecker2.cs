/*
 * Runs software update checks for the running application, keeping an auto-update flag and a
 * last-check timestamp in a shared XML settings store under the product name. When auto-update is
 * on, construction starts a WinForms timer whose tick runs a silent check. Every check stops and
 * drops that timer, so it fires at most once per instance. A check with a dialog shows an update
 * form wired to the checker's status events and starts the request only once the form appears.
 * Small static helpers wrap the settings, timer, event and string calls.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace UpdateChecker
{
    internal sealed partial class UpdateChecker2
    {
        /// <summary>
        /// One checker serves both silent and dialog checks, so any StatusChanged handler attached
        /// to it hears both kinds.
        /// </summary>
        private global::SoftwareUpdate2.UpdateChecker2 updateChecker;

        /// <summary>
        /// Null until StartTimer runs and null again after any check, which is how CheckForUpdate
        /// tells whether a pending timer must be stopped.
        /// </summary>
        private Timer checkTimer;

        /// <summary>
        /// In milliseconds, so 10000 makes the automatic check fire ten seconds after construction.
        /// </summary>
        private int checkInterval;

        internal UpdateChecker2()
        {
            updateChecker = new global::SoftwareUpdate2.UpdateChecker2();
            this.checkInterval = 10000;
            if (IsAutoUpdateEnabled())
            {
                StartTimer();
            }
        }

        internal UpdateChecker2(Form owner)
        {
            updateChecker = new global::SoftwareUpdate2.UpdateChecker2();
            this.checkInterval = 10000;
            if (IsAutoUpdateEnabled())
            {
                StartTimer();
            }
        }

        internal void SetAutoUpdate(bool enabled)
        {
            // Only stores the flag and neither starts nor stops a timer; the constructors read it
            // back through IsAutoUpdateEnabled.
            global::App.Users.Bootstrapper.SharedState.SetBool((string)GetProductName(), "_UpdateAuto", enabled);
        }

        internal bool IsAutoUpdateEnabled()
        {
            return ReadSetting(global::App.Users.Bootstrapper.SharedState, GetProductName(), "_UpdateAuto");
        }

        internal void CheckForUpdate(bool showDialog)
        {
            // Any check, whether manual or from a tick, cancels the pending automatic one, so the
            // timer never fires twice.
            if (checkTimer != null)
            {
                SetTimerEnabled(checkTimer, false);
                checkTimer = null;
            }
            // The timestamp is written before the request starts, so it is recorded even if
            // StartCheck throws.
            WriteSetting(global::App.Users.Bootstrapper.SharedState, GetProductName(), "_UpdateCheck", GetNow().ToString("yyyy-MM-dd HH:mm:ss"));
            if (!showDialog)
            {
                // Silent path: no handler is attached here, so this check's status reaches only
                // listeners that are already subscribed.
                ReportStatus(updateChecker, BuildCheckUrl());
                return;
            }
            global::AppUpdater.UpdateDialog dialog = new global::AppUpdater.UpdateDialog();
            dialog.Updater = updateChecker;
            global::SoftwareUpdate2.UpdateChecker2.StatusHandler handler = new global::SoftwareUpdate2.UpdateChecker2.StatusHandler(dialog.SetStatusText);
            SubscribeStatusChanged(updateChecker, handler);
            // The check starts once the dialog is shown, so no status closes it before. ShowDialog
            // blocks until the user closes the dialog; then a later check no longer writes to it.
            dialog.Shown += delegate { updateChecker.StartCheck(BuildCheckUrl()); };
            ShowForm(dialog);
            // Removes the same delegate instance that was added, so exactly the dialog's handler
            // is detached before the dialog is disposed.
            updateChecker.StatusChanged -= handler;
            dialog.Dispose();
        }

        private string BuildCheckUrl()
        {
            // The query carries the product name and version plus the current DateTime ticks, so
            // two checks build different URLs unless they fall within the same tick.
            return (string)ConcatStrings(new string[] { global::AppInfo.UpdateChecker2.GetServerUrl(), "soft_update.aspx?cz=ver&pname=", (string)GetProductName(), "&pver=", (string)GetProductVersion(), "&t=", GetNow().Ticks.ToString() });
        }

        private void StartTimer()
        {
            // Reusing an existing timer means a second call only resets its interval and does not
            // subscribe the tick handler twice.
            if (checkTimer == null)
            {
                checkTimer = new Timer();
                SubscribeTick(checkTimer, new EventHandler(OnCheckTimerTick));
            }
            checkTimer.Interval = checkInterval;
            checkTimer.Enabled = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnCheckTimerTick(object sender, EventArgs e)
        {
            // Runs without a dialog, and CheckForUpdate also clears checkTimer, so this handler
            // runs once per started timer.
            CheckForUpdate(false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool AlwaysTrue()
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool AlwaysFalse()
        {
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetProductName()
        {
            return Application.ProductName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool ReadSetting(object store, object section, object key)
        {
            // The cast requires SharedState to be an XmlSettingsStore; any other type throws
            // InvalidCastException.
            return ((global::XmlSettings.XmlSettingsStore)store).GetBool((string)section, (string)key);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTimerEnabled(object timer, bool enabled)
        {
            ((Timer)timer).Enabled = enabled;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static DateTime GetNow()
        {
            return DateTime.Now;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void WriteSetting(object store, object section, object key, object value)
        {
            ((global::XmlSettings.XmlSettingsStore)store).SetString((string)section, (string)key, (string)value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SubscribeStatusChanged(object checker, object handler)
        {
            ((global::SoftwareUpdate2.UpdateChecker2)checker).StatusChanged += (global::SoftwareUpdate2.UpdateChecker2.StatusHandler)handler;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static DialogResult ShowForm(object form)
        {
            // Modal: this blocks the calling UI thread until the form closes, then returns how it
            // was closed.
            return ((Form)form).ShowDialog();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ReportStatus(object checker, object url)
        {
            ((global::SoftwareUpdate2.UpdateChecker2)checker).StartCheck((string)url);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetProductVersion()
        {
            return Application.ProductVersion;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConcatStrings(object parts)
        {
            // Joins the parts in array order with no separator.
            return string.Concat((string[])parts);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SubscribeTick(object timer, object handler)
        {
            ((Timer)timer).Tick += (EventHandler)handler;
        }
    }
}
