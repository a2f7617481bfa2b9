/*
 * Declares several Kernel32 imports. GetShortPath is the only method here that calls one of them:
 * it converts a long path into its short form with GetShortPathName.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace App.Native
{
    public class ShortPathHelper
    {

        /// <summary>
        /// CharSet.Auto selects the Unicode form of the API on current Windows, which matches the
        /// LPTStr marshalling.
        /// </summary>
        [DllImport("Kernel32.dll", CharSet = CharSet.Auto)]
        internal static extern int GetShortPathName(
              [MarshalAs(UnmanagedType.LPTStr)] string lpszLongPath,
              [MarshalAs(UnmanagedType.LPTStr)] StringBuilder lpszShortPath,
              int cchBuffer);
        [DllImport("Kernel32.dll")]
        internal static extern int CloseHandle(UInt32 hObject);

        [DllImport("Kernel32.dll")]
        internal static extern int DeviceIoControl(UInt32 hDevice,
                                  UInt32 dwIoControlCode,
                                  ref Int32 lpInBuffer,
                                  Int32 nInBufferSize,
                                  byte[] lpOutBuffer,
                                  Int32 nOutBufferSize,
                                  ref UInt32 lpBytesReturned,
                                  Int32 lpOverlapped
                                    );


        //创建文件句柄
        [DllImport("Kernel32.dll")]
        internal static extern UInt32 CreateFile(
                string lpFileName,
                UInt32 dwDesiredAccess,
                UInt32 dwShareMode,
                Int32 lpSecurityAttributes,
                UInt32 dwCreationDisposition,
                UInt32 dwFlagsAndAttributes,
                Int32 hTemplateFile);

        /// <summary>
        /// 返回短目录名称
        /// </summary>
        /// <param name="path">长路径名称</param>
        internal static String GetShortPath(String path)
        {
            // The buffer holds 256 characters, and its capacity is passed as the size. If the path
            // does not exist or its short form needs a larger buffer, the API fills nothing, and
            // the method returns an empty string because the return code is not checked.
            StringBuilder shortPath = new StringBuilder(256);
            GetShortPathName(path, shortPath, shortPath.Capacity);
            return shortPath.ToString();
        }

        internal static int GetCapacity(object s)
        {
            return ((StringBuilder)s).Capacity;
        }

        internal static bool ReturnTrue()
        {
            return true;
        }

        internal static bool ReturnFalse()
        {
            return false;
        }
    }
}
