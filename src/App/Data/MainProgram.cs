/*
 * Prepares the application at start-up: LoadSettings finds the settings file, opens it into
 * Bootstrapper.SharedState, updates a few keys and saves it, returning false when start-up must
 * stop. InitializeApp then reads the saved skin from that shared store, applies it and arranges
 * for each later selection to be written back. It also parses the system serial into
 * FeatureFlags.Mode, which ShowStartupForm uses to pick an activation form. HandleMenuCommand
 * handles the help, about and skin menu commands. The small helpers at the end each wrap one call
 * and cast their object arguments, so a wrong argument type throws InvalidCastException.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Text;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Drawing.Imaging;
using System.IO;
using SkinHost;
using App.Interop;
using App.Users;
using XmlSettings;
using App.Config;
using HelpViewer;
namespace App.Data
{
    public class MainProgram
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void InitializeApp()
        {
            // Reads the skin index from section "Soft_Public" of Bootstrapper.SharedState, the
            // store that LoadSettings opens.
            int mySkin = Bootstrapper.SharedState.GetInt("Soft_Public", "Skin");
            SkinNotifier = new SkinChanger();
            SkinNotifier.ApplySkin(mySkin);
            // The handler is attached after the first ApplySkin, so each later selection is stored
            // by OnSkinSelected.
            SkinNotifier.SkinChanged += new SkinChanger.SkinSelectedHandler(OnSkinSelected);

            UpdateCheck = new UpdateChecker.UpdateChecker2();
            // Convert.ToInt32 turns a null serial into 0 and throws FormatException on non-numeric
            // text, so a bad serial ends InitializeApp with an exception.
            FeatureFlags.Mode = ParseInt(AppInfo.UpdateChecker2.SystemSerial);
            // When Mode is zero or negative, UpdateService stays unassigned, and ShowStartupForm
            // shows nothing because it only reacts to 1, 2 or 3.
            if (FeatureFlags.Mode <= 0) return;
            UpdateService = new App.Interop.LicenseManager();
        }
        /// <summary>
        /// 变肤色
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void OnSkinSelected(int skin)
        {
            // Uses the same section and key that InitializeApp reads, so the chosen skin is
            // applied at the next start.
            Bootstrapper.SharedState.SetInt("Soft_Public", "Skin", skin);
            
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void OpenWebPage(string s)
        {
            App.Users.Bootstrapper.OpenUrl(s);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool LoadSettings()
        {
            // Both candidate paths are plain concatenations, so SoftRunPath and DirectoryPath must
            // already end with a directory separator.
            string runPathSettings = AppInfo.UpdateChecker2.SoftRunPath + "Soft_Sets.ini";
            string dataPathSettings = AppInfo.UpdateChecker2.DirectoryPath + "Soft_Sets.ini";
            string settingsPath = "";
            // The file next to the program wins when both files exist; the data directory is only
            // the fallback.
            if (File.Exists(runPathSettings)) { settingsPath = runPathSettings; }
            else if (File.Exists(dataPathSettings)) { settingsPath = dataPathSettings; }
            else
            {
                // Application.Exit only posts the shutdown: return false, so the start stops here.
                MessageBox.Show("缺少设置文件或是从太老的版本升级，\r\n请重新下载最新版本进行安装。");
                // Goes through OpenWebPageCommand and OpenWebPage to Bootstrapper.OpenUrl with the
                // site name.
                OpenWebPageCommand("http://" + AppInfo.UpdateChecker2.SiteName);
                Application.Exit();
                return false;
            }
            Bootstrapper.SharedState = new XmlSettingsStore(settingsPath);
            try
            {
                XmlSettingsStore settings = Bootstrapper.SharedState;
                string productName = Application.ProductName;
                // Dirty is cleared before the edits and set just before Save, so the edits below
                // count as one change that is written once.
                settings.IsDirty = false;
                // Records the start time in 24-hour format under the product's own section.
                settings.SetString(productName, "_RunTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));//记录时间
                // The default "True" is written only when the key is empty, so a setting the user
                // already has is kept.
                if (settings.GetString(productName, "_UpdateAuto") == "")
                {
                    settings.SetString(productName, "_UpdateAuto", "True");//检查是否要获取程序更新
                }
                // Moves a value from key "sn" to "_Sn": it is copied first and then removed. An
                // empty value changes nothing, and an existing "_Sn" is overwritten.
                string sn = settings.GetString(productName, "sn");
                if (sn != "")
                {
                    settings.SetString(productName, "_Sn", sn);
                    settings.RemoveValue(productName, "sn");
                }
                settings.IsDirty = true;
                settings.Save();//保存
            }
            catch 
            {
                ShowWarning("当前安装的目录修改文件权限不足,这是因为您的新版的操作系统所导致.\r\n请尝试把此软件安装到其他盘运行(如:D盘等没安装操作系统的盘)", "运行提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                Application.Exit();
                return false;
            }
            // True means the store is open and saved, so the caller may go on to InitializeApp.
            return true;
        }
        /// <summary>
        /// 显示帮助信息
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void HandleMenuCommand(string command)
        {
            // Commands other than "help", "about" and "skin" are ignored.
            if (command == "help")
            {
                //帮助
                var help = new HelpForm();
                // The help address is the server URL plus a query that carries the product name
                // and the system serial, and the form loads it with the value 500.
                help.LoadFromUrl("使用帮助", GetServerAddress() + "soft_data.aspx?pv=help&pn=" + Application.ProductName + "&module=" + AppInfo.UpdateChecker2.SystemSerial, 500);
                help.ShowDialog();
                help.Dispose();
            }
            else if (command == "about")
            {
                using (var about = new App.Forms.AboutForm()) about.ShowDialog();
            }
            else if (command == "skin")
            {
                // Uses the SkinChanger that InitializeApp creates.
                SkinNotifier.ShowSkinDialog();
            }

        }
        /// <summary>
        /// 显示注册窗体
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ShowStartupForm()
        {
            // The three checks exclude each other: Mode 2, for example, shows only
            // ActivationUi.ActivationForm, and any value outside 1 to 3 shows no form.
            if (FeatureFlags.Mode == 1) ShowStartupDialog(new App.Dialogs.ActivationForm());
            if (FeatureFlags.Mode == 2) ShowStartupDialog(new ActivationUi.ActivationForm());
            if (FeatureFlags.Mode == 3) ShowStartupDialog(new Activation.ActivationChoiceForm());

        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ShowAutoStartForm()
        {
            // Shown modelessly, so this call returns at once.
            ShowControl(new App.Forms.AutoStartForm());
        }

        /// <summary>
        /// Set by InitializeApp.
        /// </summary>
        public static SkinHost.SkinChanger SkinNotifier;
        /// <summary>
        /// Left null when FeatureFlags.Mode is zero or negative.
        /// </summary>
        public static App.Interop.LicenseManager UpdateService;
        internal static UpdateChecker.UpdateChecker2 UpdateCheck;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public MainProgram()
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int ReadSettingInt(object s, object ad, object ae)
        {
            return((XmlSettings.XmlSettingsStore)s).GetInt((string)ad, (string)ae);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void NotifySkinChanged(object s, int ad)
        {
            ((SkinHost.SkinChanger)s).ApplySkin(ad);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SubscribeSkinChanged(object s, object ad)
        {
            ((SkinHost.SkinChanger)s).SkinChanged+=(SkinHost.SkinChanger.SkinSelectedHandler)ad;
        }
        /// <summary>
        /// A null string gives 0, and text that is not a number throws FormatException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int ParseInt(object s)
        {
            return Convert.ToInt32((string)s);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsEnabled()
        {
            return true;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsDisabled()
        {
            return false;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConcatPaths(object s, object ad)
        {
            return((string)s)+((string)ad);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool FileExists(object s)
        {
            return System.IO.File.Exists((string)s);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static DialogResult ShowMessage(object s)
        {
            return MessageBox.Show((string)s);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void OpenWebPageCommand(object s)
        {
            OpenWebPage((string)s);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static DateTime GetNow()
        {
            return DateTime.Now;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ReadIniString(object s, object ad, object ae)
        {
            return ((XmlSettings.XmlSettingsStore)s).GetString((string)ad, (string)ae);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsNotEqual(object s, object ad)
        {
            return (string)s != (string)ad;
        }
        /// <summary>
        /// Deletes key ae from section ad of store s; it writes nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void WriteIniString(object s, object ad, object ae)
        {
            ((XmlSettings.XmlSettingsStore)s).RemoveValue((string)ad, (string)ae);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SaveIni(object s)
        {
            ((XmlSettings.XmlSettingsStore)s).Save();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static DialogResult ShowWarning(object s, object ad, MessageBoxButtons ae, MessageBoxIcon af)
        {
            return MessageBox.Show((string)s, (string)ad, ae, af);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void WriteIniInt(object s, object ad, object ae, int af)
        {
            ((XmlSettings.XmlSettingsStore)s).SetInt((string)ad, (string)ae, af);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void OpenHelp(object s)
        {
            App.Users.Bootstrapper.OpenUrl((string)s);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsSameText(object s, object ad)
        {
            return (string)s == (string)ad;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetServerAddress()
        {
            return AppInfo.UpdateChecker2.GetServerUrl();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetProductName()
        {
            return Application.ProductName;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static DialogResult ShowFormDialog(object s)
        {
            return((Form)s).ShowDialog();
        }
        /// <summary>
        /// Modal, so this blocks until the form closes and then returns its DialogResult.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static DialogResult ShowStartupDialog(object s)
        {
            return((Form)s).ShowDialog();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ShowControl(object s)
        {
            ((Control)s).Show();
        }
    }
}
