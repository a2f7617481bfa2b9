/*
 * Declares the Win32 calls the desktop features rely on: creating, opening, switching and closing
 * desktops, moving a thread between desktops, registering hotkeys and starting a process on a
 * named desktop. It also declares the two structures that CreateProcess exchanges. The
 * string-taking calls marshal as ANSI, and StartupInfo keeps the native STARTUPINFO field order.
 */
using System;
using System.Runtime.InteropServices;

namespace VirtualDesktops
{
    /// <summary>
    /// Callback shape for EnumDesktops: it receives each desktop name and the lParam passed in, and
    /// returning false stops the enumeration.
    /// </summary>
    internal delegate bool WindowFilterHandler(string name, int param);

    /// <summary>
    /// user32 and kernel32 calls for desktops, hotkeys and starting programs on a desktop.
    /// </summary>
    internal static class NativeDesktop
    {
        /// <summary>
        /// Joins the desktop-specific access rights, from reading objects up to switching the
        /// desktop.
        /// </summary>
        internal const uint DesktopAllAccess = 0x01FF;

        /// <summary>
        /// Makes the desktop visible and active for input; it does not move any thread.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SwitchDesktop")]
        internal static extern bool SwitchDesktop(IntPtr hDesktop);

        /// <summary>
        /// Fails when the calling thread already owns windows or hooks on its current desktop.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SetThreadDesktop")]
        internal static extern bool SetThreadDesktop(IntPtr hDesktop);

        [DllImport("user32.dll", EntryPoint = "GetProcessWindowStation")]
        internal static extern IntPtr GetProcessWindowStation();

        [DllImport("user32.dll", EntryPoint = "EnumDesktops", CharSet = CharSet.Ansi)]
        internal static extern bool EnumDesktops(IntPtr hWinSta, WindowFilterHandler lpEnumFunc, int lParam);

        /// <summary>
        /// Returns a zero handle on failure. A name already in use opens the existing desktop.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Ansi)]
        internal static extern IntPtr CreateDesktop(string lpszDesktop, IntPtr lpszDevice, IntPtr pDevmode, int dwFlags, uint dwDesiredAccess, IntPtr lpsa);

        [DllImport("user32.dll")]
        internal static extern bool CloseDesktop(IntPtr hDesktop);

        [DllImport("user32.dll", CharSet = CharSet.Ansi)]
        internal static extern IntPtr OpenDesktop(string lpszDesktop, int dwFlags, bool fInherit, uint dwDesiredAccess);

        /// <summary>
        /// Takes a thread id, such as one from GetCurrentThreadId, and returns that thread's
        /// desktop handle, which need not be closed.
        /// </summary>
        [DllImport("user32.dll")]
        internal static extern IntPtr GetThreadDesktop(int dwThreadId);

        [DllImport("kernel32.dll")]
        internal static extern int GetCurrentThreadId();

        /// <summary>
        /// Fails when the key combination is already registered elsewhere. A successful
        /// registration sends WM_HOTKEY with this id to the window.
        /// </summary>
        [DllImport("user32.dll")]
        internal static extern bool RegisterHotKey(IntPtr hWnd, int id, uint fsModifiers, uint vk);

        [DllImport("user32.dll")]
        internal static extern bool UnregisterHotKey(IntPtr hWnd, int id);

        [DllImport("kernel32.dll", CharSet = CharSet.Ansi)]
        internal static extern bool CreateProcess(string lpApplicationName, string lpCommandLine, IntPtr lpProcessAttributes, IntPtr lpThreadAttributes, bool bInheritHandles, int dwCreationFlags, IntPtr lpEnvironment, string lpCurrentDirectory, ref StartupInfo lpStartupInfo, out ProcessInformation lpProcessInformation);

        [DllImport("kernel32.dll")]
        internal static extern bool CloseHandle(IntPtr hObject);

        /// <summary>
        /// cb must hold the marshalled size, and lpDesktop names the desktop that the new process's
        /// windows go to.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        internal struct StartupInfo
        {
            public int cb;
            public string lpReserved;
            public string lpDesktop;
            public string lpTitle;
            public int dwX;
            public int dwY;
            public int dwXSize;
            public int dwYSize;
            public int dwXCountChars;
            public int dwYCountChars;
            public int dwFillAttribute;
            public int dwFlags;
            public short wShowWindow;
            public short cbReserved2;
            public IntPtr lpReserved2;
            public IntPtr hStdInput;
            public IntPtr hStdOutput;
            public IntPtr hStdError;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct ProcessInformation
        {
            public IntPtr hProcess;
            public IntPtr hThread;
            public int dwProcessId;
            public int dwThreadId;
        }
    }
}
