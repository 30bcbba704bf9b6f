/*
 * Native Windows calls the user controls make on their window handles: the Explorer visual style
 * for a tree view and plain window messages. Off Windows there is no uxtheme/user32, so the calls
 * do nothing there and return 0.
 */
using System;
using System.Runtime.InteropServices;

namespace Rennetor.FendaTix.AddIn.UserControls
{
    internal static class Win32
    {
        private static bool IsWindows
        {
            get { return Environment.OSVersion.Platform == PlatformID.Win32NT; }
        }

        [DllImport("uxtheme.dll", EntryPoint = "SetWindowTheme", CharSet = CharSet.Unicode)]
        private static extern int NativeSetWindowTheme(IntPtr hWnd, string pszSubAppName, string pszSubIdList);

        [DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Auto)]
        private static extern IntPtr NativeSendMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        public static int SetWindowTheme(IntPtr hWnd, string pszSubAppName, string pszSubIdList)
        {
            return IsWindows ? NativeSetWindowTheme(hWnd, pszSubAppName, pszSubIdList) : 0;
        }

        public static IntPtr SendMessage(IntPtr hWnd, uint msg, int wParam, int lParam)
        {
            return IsWindows ? NativeSendMessage(hWnd, msg, (IntPtr)wParam, (IntPtr)lParam) : IntPtr.Zero;
        }
    }
}
