/*
 * Adapts a WPF Window to WinForms IWin32Window by exposing its native handle.
 */
using System;
using System.Windows;
using System.Windows.Interop;

namespace IxteTia.Util{
    public class Wpf32Window : System.Windows.Forms.IWin32Window{
        public IntPtr Handle{ get; private set; }

        public Wpf32Window(Window wpfWindow){
            this.Handle = new WindowInteropHelper( wpfWindow ).Handle;
        }
    }   
}
