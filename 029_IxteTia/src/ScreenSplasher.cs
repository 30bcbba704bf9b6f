using System;
using System.Windows;

namespace IxteTia
{
    /// <summary>
    /// The splash screen shown while the desktop starts; closed once (Splash is null afterwards).
    /// </summary>
    public static class ScreenSplasher
    {
        public static SplashScreen Splash { get; set; }

        public static void ShowSplash()
        {
            if (Splash != null)
            {
                Splash.Show(false);
            }
        }

        public static void CloseSplash()
        {
            SplashScreen splash = Splash;
            Splash = null;
            if (splash != null)
            {
                splash.Close(TimeSpan.Zero);
            }
        }

        /// <summary>
        /// Closes the splash screen when the element it is attached to is loaded.
        /// </summary>
        public static void CloseHandler(object sender, RoutedEventArgs e)
        {
            CloseSplash();
        }
    }
}
