using System;
using Rennetor.Util;
using System.Windows;
using System.Threading;
using System.Windows.Threading;

namespace IxteTia
{
    /// <summary>
    /// This simple listener responds to a change in the user preferences to place the ribbon quick access button
    /// below the ribbon or above it.
    /// </summary>
    public class DesktopPreferencesListener : IPreferenceListener
    {
        public const string QUICKACCESS = "general.custom.quickaccessabove";
        public const string MINIMIZERIBBON = "general.custom.minimizeribbon";

        private MainWindow mainWindow;

        public DesktopPreferencesListener(MainWindow mainWindow)
        {
            this.mainWindow = mainWindow;
        }

        /// <summary>
        /// Call this method every time you need to start listening to Desktop preference changes.
        /// </summary>
        public void AddPreferenceListener()
        {
            Preferences prefs = Preferences.GetInstance();
            prefs.AddPreferenceListener(QUICKACCESS, this);
            prefs.AddPreferenceListener(MINIMIZERIBBON, this);
        }

        /// <summary>
        /// Call this method every time you need to stop listening to Desktop preference changes.
        /// </summary>
        public void RemovePreferenceListener()
        {
            Preferences prefs = Preferences.GetInstance();
            prefs.RemovePreferenceListener(QUICKACCESS, this);
            prefs.RemovePreferenceListener(MINIMIZERIBBON, this);
        }

        #region IPreferenceListener Members

        public void PreferenceChange(string prefs, string newValue)
        {
            if (Thread.CurrentThread != this.mainWindow.Dispatcher.Thread)
            {
                this.mainWindow.Dispatcher.Invoke(() => DoPreferenceChange(prefs, newValue));
            }
            else
            {
                DoPreferenceChange(prefs, newValue);
            }
        }

        private void DoPreferenceChange(string prefs, string newValue)
        {
            if (QUICKACCESS == prefs)
            {
                this.mainWindow.MainView.UpdateRibbonQuickAccessPosition(newValue.Equals("on"));
            }

            if (MINIMIZERIBBON == prefs)
            {
                this.mainWindow.MainView.UpdateRibbonMinimize(newValue.Equals("on"));
            }
        }

        #endregion
    }
}
