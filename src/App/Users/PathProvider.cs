/*
 * Gives the program a per-user data folder under the roaming application data folder, named after
 * the product, and declares the shell's About box call.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace App.Users
{
    internal static class PathProvider
    {
        /// <summary>
        /// The user's data folder for this program, created when missing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string GetUserDataFolder()
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Application.ProductName);
            // CreateDirectory does nothing when the folder already exists, so every call can run
            // it.
            Directory.CreateDirectory(path);
            return path;
        }

        [DllImport("shell32.dll", EntryPoint = "ShellAbout", CharSet = CharSet.Auto)]
        internal static extern int ShellAbout(IntPtr hWnd, string szApp, string szOtherStuff, IntPtr hIcon);
    }
}
