/*
 * Creates extra Win32 desktops next to the one the program started on, registers system-wide
 * hotkeys on the main window and starts processes on the new desktops. The constructor records the
 * calling thread's desktop as the main one. AddDesktop creates a desktop, keeps it in the list and
 * starts explorer and a second copy of this program with -vd on it. CloseDesktops goes back to the
 * main desktop before closing every created handle.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Desktops;
using VirtualDesktops;

namespace DesktopHotkeys
{
    /// <summary>
    /// Owns the main desktop, the created virtual desktops and the hotkeys registered on the main
    /// window: 801 Ctrl+Alt+~ and 802 Ctrl+Alt+Esc return, 810 Ctrl+Alt+0 closes the virtual
    /// desktops, 1001 to 1009 Ctrl+Alt+1 to 9 enter desktop 1 to 9.
    /// </summary>
    internal class HotkeyManager
    {
        /// <summary>
        /// Modifier flags for RegisterHotKey, joined by OR: 0x0003 asks for Ctrl and Alt together.
        /// </summary>
        private const uint ModAlt = 0x0001;
        private const uint ModControl = 0x0002;

        private readonly IntPtr windowHandle;

        public Desktop mainDesktop;

        public List<Desktop> desktops = new List<Desktop>();

        public HotkeyManager(IntPtr windowHandle)
        {
            this.windowHandle = windowHandle;
            mainDesktop = new Desktop();
            mainDesktop.Handle = NativeDesktop.GetThreadDesktop(NativeDesktop.GetCurrentThreadId());
            mainDesktop.DesktopId = "0";
        }

        /// <summary>
        /// Uses the same ids as UnregisterHotkeys, so the two should be called as a pair on the
        /// same window.
        /// </summary>
        public void RegisterHotkeys()
        {
            NativeDesktop.RegisterHotKey(windowHandle, 801, ModControl | ModAlt, (uint)Keys.Oemtilde);
            NativeDesktop.RegisterHotKey(windowHandle, 802, ModControl | ModAlt, (uint)Keys.Escape);
            NativeDesktop.RegisterHotKey(windowHandle, 810, ModControl | ModAlt, (uint)Keys.D0);
            for (int i = 1; i <= 9; i++)
            {
                // Keys.D0 to D9 are consecutive key codes, so i = 3 gives D3 and hotkey id 1003.
                NativeDesktop.RegisterHotKey(windowHandle, 1000 + i, ModControl | ModAlt, (uint)Keys.D0 + (uint)i);
            }
        }

        public void UnregisterHotkeys()
        {
            NativeDesktop.UnregisterHotKey(windowHandle, 801);
            NativeDesktop.UnregisterHotKey(windowHandle, 802);
            NativeDesktop.UnregisterHotKey(windowHandle, 810);
            for (int i = 1; i <= 9; i++)
            {
                NativeDesktop.UnregisterHotKey(windowHandle, 1000 + i);
            }
        }

        public void AddDesktop()
        {
            Desktop desktop = new Desktop();
            // The id follows the list length: with two desktops already, the new one gets "3" and
            // the name VirtualDesktop3. Once CloseDesktops clears the list, numbering starts again
            // at "1".
            desktop.DesktopId = (desktops.Count + 1).ToString();
            string name = "VirtualDesktop" + desktop.DesktopId;
            desktop.Handle = NativeDesktop.CreateDesktop(name, IntPtr.Zero, IntPtr.Zero, 0, NativeDesktop.DesktopAllAccess, IntPtr.Zero);
            desktops.Add(desktop);
            // A process started on a desktop other than the current one needs that desktop's name
            // in StartupInfo.lpDesktop, which StartProcess sets.
            StartProcess(name, "explorer.exe");
            StartProcess(name, "\"" + Application.ExecutablePath + "\" -vd");
        }

        public void CloseDesktops()
        {
            // The main desktop is made both the visible desktop and this thread's desktop first,
            // because a desktop still in use by the thread cannot be closed.
            NativeDesktop.SwitchDesktop(mainDesktop.Handle);
            NativeDesktop.SetThreadDesktop(mainDesktop.Handle);
            foreach (Desktop desktop in desktops)
            {
                NativeDesktop.CloseDesktop(desktop.Handle);
            }
            desktops.Clear();
        }

        private static void StartProcess(string desktopName, string commandLine)
        {
            NativeDesktop.StartupInfo startup = new NativeDesktop.StartupInfo();
            // CreateProcess needs cb set to the size of the marshalled structure.
            startup.cb = Marshal.SizeOf(typeof(NativeDesktop.StartupInfo));
            startup.lpDesktop = desktopName;
            NativeDesktop.ProcessInformation process;
            if (NativeDesktop.CreateProcess(null, commandLine, IntPtr.Zero, IntPtr.Zero, false, 0, IntPtr.Zero, null, ref startup, out process))
            {
                // Closing both handles only releases this program's references. The started
                // process keeps running.
                NativeDesktop.CloseHandle(process.hThread);
                NativeDesktop.CloseHandle(process.hProcess);
            }
        }
    }
}
