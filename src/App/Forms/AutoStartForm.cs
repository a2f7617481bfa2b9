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
        /// <param name="s"></param>
        /// <returns></returns>
        private string GetRunValueName(string s)
        {
            // Picks a value name under the per-user Run key in three passes: first a name whose
            // command already equals s (case-insensitive), then a product-prefixed name whose
            // command is empty or whose executable path no longer exists, else the lowest unused
            // "ProductName_N".
            var d1 = "";
            var RegRoot = Registry.CurrentUser;
            Microsoft.Win32.RegistryKey r1 = (RegRoot.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Run"));
            string[] sT1 = r1.GetValueNames();
            int i1;
            int i2 = 0;

            for (i1 = 0; i1 < sT1.Length; i1++)
            {
                // Only names containing the product name followed by "_" are considered, so
                // entries of other programs are never matched or reused.
                if (sT1[i1].IndexOf(Application.ProductName + "_") > -1)
                {

                    string d2 = (string)r1.GetValue(sT1[i1]);

                    if (s.ToLower() == d2.ToLower())
                    {
                        d1 = sT1[i1];
                        return d1;
                    }
                }
            }

            for (i1 = 0; i1 < sT1.Length; i1++)
            {
                if (sT1[i1].IndexOf(Application.ProductName + "_") > -1)
                {

                    string d2 = (string)r1.GetValue(sT1[i1]);

                    if (d2 != "")
                    {

                        // The executable is taken as the text before the first space, which works
                        // because the command is built from a short path that contains no spaces.
                        if (!System.IO.File.Exists(d2.Split(" ".ToCharArray())[0]))
                        {
                            d1 = sT1[i1];
                            return d1;
                        }
                        else
                            continue;
                    }
                    else
                    {
                        d1 = sT1[i1];
                        return d1;
                    }
                }
            }

            // Counts up from 0 until GetValue returns null, e.g. with _0 and _1 taken it returns
            // "ProductName_1" + 1 = "ProductName_2".
            while (true)
            {
                d1 = Application.ProductName + "_" + i2.ToString();
                if (r1.GetValue(d1, null) == null)
                    return d1;
                i2++;
            }
        }

        //读取开机启动设置
        private void Auto_Load(object s, System.EventArgs d)
        {
            // The short path keeps the command free of spaces, matching how GetRunValueName splits
            // it.
            autoRunCommand = ShortPathHelper.GetShortPath(Application.ExecutablePath) + " -autorunmin";

            var RegRoot = Registry.CurrentUser;
            Microsoft.Win32.RegistryKey r = (RegRoot.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Run", false));

            string value = (string)r.GetValue(GetRunValueName(autoRunCommand), "");
            r.Close();
            if (value.ToLower() == autoRunCommand.ToLower()) checkBox1.Checked = true;
            // A missing value reads as "" through the default, so the box stays unchecked.
            if (value == "")
            {
                checkBox1.Checked = false;
            }
        }
        //保存设置，修改注册表
        private void btnSave_Click(object s, System.EventArgs d)
        {

            Microsoft.Win32.RegistryKey r;

            var RegRoot = Registry.CurrentUser;
            r = RegRoot.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Run", true);
            string name = GetRunValueName(autoRunCommand);
            var result = true;
            if (checkBox1.Checked)
            {
                try
                {
                    r.SetValue(name, autoRunCommand);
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
                    // Disabling writes an empty string instead of deleting the value, leaving a
                    // free name that GetRunValueName reuses later.
                    r.SetValue(name, "");
                }
                catch
                {
                    result = false;
                    MessageBox.Show("写入注册表失败,请检查系统是否有某种安全软件拦截写注册表操作.", "提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
            r.Close();
            if (!result) return;
            MessageBox.Show("提示:这些设置已经成功保存..........", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }
    }
}
