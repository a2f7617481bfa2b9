/*
 * Lets the user turn a per-user startup entry on or off. On load it builds the startup command
 * (the short executable path plus " -autorunmin"), asks GetRunValueName which Run value belongs to
 * it, and ticks the checkbox when that value matches. Saving resolves the name the same way, then
 * writes the command, or an empty string when unticked. Auto_Load must run before a save, because
 * the save handler reuses the autoRunCommand it sets.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;
using App.Native;

namespace App.Forms
{
    /// <summary>
    /// 开机自启动设置窗体。
    /// </summary>
    internal partial class AutoStartForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Command registered for startup; it stays empty until Auto_Load fills it and is compared
        /// case-insensitively with registry values.
        /// </summary>
        private string autoRunCommand = "";

        internal AutoStartForm()
        {
            //
            // Windows 窗体设计器支持所必需的
            //
            this.InitializeComponent();
        }

        /// <summary>
        /// 取得开机启动项在注册表中使用的值名称
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        private string GetRunValueName(string command)
        {
            // Picks a value name under the per-user Run key in three passes: first a name whose
            // value already equals command (case-insensitive), then a product-prefixed name whose
            // value is empty or whose executable path no longer exists, else the lowest unused
            // "ProductName_N".
            var valueName = "";
            Microsoft.Win32.RegistryKey runKey = (Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Run"));
            string[] valueNames = runKey.GetValueNames();
            int i;
            int suffix = 0;

            for (i = 0; i < valueNames.Length; i++)
            {
                // IndexOf matches the product prefix anywhere in the value name, not only at its
                // start.
                if (valueNames[i].IndexOf(Application.ProductName + "_") > -1)
                {

                    string value = (string)runKey.GetValue(valueNames[i]);

                    if (command.ToLower() == value.ToLower())
                    {
                        valueName = valueNames[i];
                        return valueName;
                    }
                }
            }

            for (i = 0; i < valueNames.Length; i++)
            {
                if (valueNames[i].IndexOf(Application.ProductName + "_") > -1)
                {

                    string value = (string)runKey.GetValue(valueNames[i]);

                    if (value != "")
                    {

                        // The text before the first space is taken as the executable path, e.g.
                        // "C:\PROGRA~1\APP\App.exe -autorunmin" gives "C:\PROGRA~1\APP\App.exe"; a
                        // path containing spaces would be cut short.
                        if (!System.IO.File.Exists(value.Split(" ".ToCharArray())[0]))
                        {
                            valueName = valueNames[i];
                            return valueName;
                        }
                        else
                            continue;
                    }
                    else
                    {
                        // An emptied entry is reused, so turning the option off and on again keeps
                        // the same value name instead of adding another.
                        valueName = valueNames[i];
                        return valueName;
                    }
                }
            }

            while (true)
            {
                valueName = Application.ProductName + "_" + suffix.ToString();
                // Example: with product "App" and values App_0 and App_1 present, suffix climbs to
                // 2 and "App_2" is returned.
                if (runKey.GetValue(valueName, null) == null)
                    return valueName;
                suffix++;
            }
        }

        //读取开机启动设置
        private void Auto_Load(object sender, System.EventArgs e)
        {
            autoRunCommand = ShortPathHelper.GetShortPath(Application.ExecutablePath) + " -autorunmin";

            Microsoft.Win32.RegistryKey runKey = (Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Run", false));

            string value = (string)runKey.GetValue(GetRunValueName(autoRunCommand), "");
            runKey.Close();
            // An entry holding some other non-empty command leaves the checkbox at its designer
            // default.
            if (value.ToLower() == autoRunCommand.ToLower()) checkBox1.Checked = true;
            if (value == "")
            {
                checkBox1.Checked = false;
            }
        }
        //保存设置，修改注册表
        private void btnSave_Click(object sender, System.EventArgs e)
        {

            Microsoft.Win32.RegistryKey runKey;

            runKey = Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Run", true);
            string name = GetRunValueName(autoRunCommand);
            var result = true;
            if (checkBox1.Checked)
            {
                try
                {
                    runKey.SetValue(name, autoRunCommand);
                }
                catch
                {
                    result = false;
                    MessageBox.Show("写入注册表失败,请检查系统是否有某种安全软件拦截写注册表操作.", "提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
            else
            {
                try
                {
                    // Disabling writes an empty value instead of deleting the entry, and the
                    // second pass of GetRunValueName later picks that empty entry up again.
                    runKey.SetValue(name, "");
                }
                catch
                {
                    result = false;
                    MessageBox.Show("写入注册表失败,请检查系统是否有某种安全软件拦截写注册表操作.", "提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
            runKey.Close();
            // The success message appears only when neither write threw.
            if (!result) return;
            MessageBox.Show("提示:这些设置已经成功保存..........", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }
    }
}
