using System;

namespace Desktops
{
    /// <summary>
    /// A desktop handle with its id: "1" to "9" for the virtual desktops.
    /// </summary>
    internal class Desktop
    {
        public IntPtr Handle;

        public string DesktopId = "";
    }
}
