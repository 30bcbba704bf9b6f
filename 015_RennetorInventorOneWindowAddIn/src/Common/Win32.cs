/*
 * Native Windows calls used to click in the Inventor view: bring a window to the front, give it the
 * focus and send mouse button events. Off Windows there is no user32, so the calls do nothing there.
 */
using System;
using System.Runtime.InteropServices;

namespace Rennetor.InventorOneWindowAddIn.Common
{
    internal static class Win32
    {
        private static bool IsWindows
        {
            get { return Environment.OSVersion.Platform == PlatformID.Win32NT; }
        }

        [DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
        private static extern bool NativeSetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll", EntryPoint = "SetFocus")]
        private static extern IntPtr NativeSetFocus(IntPtr hWnd);

        [DllImport("user32.dll", EntryPoint = "mouse_event")]
        private static extern void NativeMouseEvent(int dwFlags, int dx, int dy, int dwData, int dwExtraInfo);

        public static bool SetForegroundWindow(IntPtr hWnd)
        {
            return IsWindows && NativeSetForegroundWindow(hWnd);
        }

        public static IntPtr SetFocus(IntPtr hWnd)
        {
            return IsWindows ? NativeSetFocus(hWnd) : IntPtr.Zero;
        }

        public static void mouse_event(int dwFlags, int dx, int dy, int dwData, int dwExtraInfo)
        {
            if (IsWindows)
            {
                NativeMouseEvent(dwFlags, dx, dy, dwData, dwExtraInfo);
            }
        }
    }
}
