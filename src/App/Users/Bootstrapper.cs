/*
 * Runs startup checks and small shell helpers for a Windows Forms app. CheckPrerequisites turns
 * the app away if the system clock is before a fixed cutoff, or if the .NET 4 Client runtime's
 * minor version is below 5; in both cases it shows a message box, and for an old runtime it also
 * opens a download page. OpenUrl tries Internet Explorer first and falls back to the shell's
 * default handler. Most helpers take object and cast it, so an argument of the wrong type throws
 * InvalidCastException.
 */
namespace App.Users
{
    using CrashReporter;
    using Microsoft.Win32;
    using System;
    using System.Diagnostics;
    using System.Drawing;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;
    using Encryption;
    using XmlSettings;

    public partial class Bootstrapper
    {
        public static XmlSettingsStore SharedState;
        /// <summary>
        /// Created when the class is first used; it is typed as object, so callers must cast it to
        /// use it.
        /// </summary>
        public static object CrashHandler = new CrashHandler();
        public static Form MainForm;
        public static TextCipher Settings = new TextCipher();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Bootstrapper()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void OpenUrl(string s)
        {
            try
            {
                // Any exception from launching Internet Explorer, such as the executable being
                // missing, is swallowed here, and the URL goes to Process.Start on its own.
                StartProcess("IEXPLORE.EXE", s);
            }
            catch
            {
                OpenPath(s);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object OpenPath(object s)
        {
            return Process.Start((string) s);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConcatStrings(object s)
        {
            return string.Concat((string[]) s);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object JoinStrings(object s, object ad)
        {
            return string.Concat((string) s, (string) ad);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetInfoIcon()
        {
            return SystemIcons.Information;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void OpenWebPage(object s)
        {
            OpenUrl((string) s);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CheckPrerequisites()
        {
            // Never changes, so both passing paths return true.
            bool flag = true;
            if (DateTime.Now < new DateTime(2017, 11, 11))
            {
                ShowMessage(JoinStrings("当前您的操作系统日期不正确!请先调整系统日期再运行本软件.现在日期不可能是:", DateTime.Now.ToString("yyyy-MM-dd")), "提醒", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }
            RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Client");
            // A missing registry key counts as passing, not failing.
            if (key == null)
            {
                return flag;
            }
            // Throws NullReferenceException if the key has no Version value.
            string version = key.GetValue("Version").ToString();
            key.Close();
            // Only the minor number is compared: "4.8.03761" gives 8 and passes, while "4.0.30319"
            // gives 0 and fails.
            if (new Version(version).Minor >= 5)
            {
                return flag;
            }
            ShowMessage("当前您安装的.NetFramework版本太旧，请至少安装.NetFrameword的4.5版本后再运行本软件。", "提醒", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            OpenWebPage("https://www.microsoft.com/zh-cn/download/details.aspx?id=30653");
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static DialogResult ShowMessage(object s, object ad, MessageBoxButtons ae, MessageBoxIcon af)
        {
            return MessageBox.Show((string) s, (string) ad, ae, af);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ShowAboutDialog()
        {
            // Makes a 40x40 copy of the system information icon, which is disposed once ShellAbout
            // returns.
            Icon icon = new Icon((Icon) GetInfoIcon(), 40, 40);
            string text = (string) ConcatStrings(new string[] { "微构架:Net4.5 CV ", AppInfo.UpdateChecker2.CompanyName, " ", AppInfo.UpdateChecker2.SoftName, " 版本:", AppInfo.UpdateChecker2.AppVersion });
            PathProvider.ShellAbout(IntPtr.Zero, AppInfo.UpdateChecker2.SoftName, text, icon.Handle);
            icon.Dispose();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object StartProcess(object s, object ad)
        {
            // The URL is passed as the argument string to the named executable.
            return Process.Start((string) s, (string) ad);
        }
    }
}
