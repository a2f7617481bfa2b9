/*
 * Starts the application. After visual-style setup, it ends early if the prerequisite check or the
 * settings load fails. Otherwise it initializes the app and runs one of two windows as the
 * process's message loop.
 */
using telraRen.Free_Desktop.Properties;
using VirtualDesktops;
using AppInfo;
using System;
using System.IO;
using System.Windows.Forms;
using App.Users;
using App.Data;
using VirtualDesktopNotice;

namespace Launcher
{
    internal static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        private static void Main()
        {
            // Both rendering calls must come before any form or control is created, so they run
            // ahead of every other step.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            if (!Bootstrapper.CheckPrerequisites())
            {
                return;
            }

            UpdateChecker2.LaunchUpdater("虚拟桌面", "x53078a");
            // Settings are loaded before InitializeApp runs, and a false result ends the process
            // without showing a window.
            if (!MainProgram.LoadSettings()) return;
            MainProgram.InitializeApp();

            // The built-in icon is assigned only when this file is absent under the run path.
            if (!File.Exists(UpdateChecker2.SoftRunPath + "Soft_Scob.ic"))
            {
                UpdateChecker2.AppIcon = Resources.icon;
            }

            // A "-vd" argument (the executable path itself is not looked at) opens the compact desktop
            // window instead of the main window.
            if (Array.IndexOf(Environment.GetCommandLineArgs(), "-vd", 1) > -1)
            {
                Application.Run(new VirtualDesktopForm());
            }
            else
            {
                Application.Run(new MainForm());
            }
        }
    }
}
