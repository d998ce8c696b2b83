/*
 * Win32 calls for a notification-area icon. Shell_NotifyIcon adds, modifies or deletes the icon
 * described by NOTIFYICONDATA. ExtractIcon or LoadIcon supplies its image, and SetForegroundWindow
 * is needed before a tray menu opens.
 */
using System;
using System.Runtime.InteropServices;

namespace Tornenor.Notify
{
    /// <summary>
    /// 通知区图标所用的 Win32 函数
    /// </summary>
    internal static class NativeMethods
    {
        public const int NIM_ADD = 0;
        public const int NIM_MODIFY = 1;
        public const int NIM_DELETE = 2;
        public const int NIF_MESSAGE = 1;
        public const int NIF_ICON = 2;
        public const int NIF_TIP = 4;
        /// <summary>
        /// WM_APP + 1, a private message the shell posts to the icon's window, with the mouse
        /// message in the low word of lParam.
        /// </summary>
        public const int WM_TRAYICON = 0x8001;
        public const int WM_RBUTTONUP = 0x0205;
        /// <summary>
        /// Passed as a resource id with a null instance, LoadIcon returns the stock application
        /// icon.
        /// </summary>
        public const int IDI_APPLICATION = 32512;

        /// <summary>
        /// Laid out like the start of the Unicode NOTIFYICONDATA. szTip is a fixed 64-character
        /// buffer, so longer tips are cut to 63 characters plus a terminator.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct NOTIFYICONDATA
        {
            public int cbSize;
            public IntPtr hWnd;
            public int uID;
            public int uFlags;
            public int uCallbackMessage;
            public IntPtr hIcon;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string szTip;
        }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        public static extern bool Shell_NotifyIcon(int message, ref NOTIFYICONDATA data);

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr ExtractIcon(IntPtr instance, string exeFileName, int iconIndex);

        [DllImport("user32.dll")]
        public static extern IntPtr LoadIcon(IntPtr instance, IntPtr iconName);

        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);
    }
}
