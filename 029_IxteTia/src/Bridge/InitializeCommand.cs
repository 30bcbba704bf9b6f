/*
 * Builds the INITIALIZE command from the current state of every main window in the desktop
 * application's window manager. The window type, tag, visibility and open optional views are
 * collected into four lists in the same order, so index i of each parameter array describes the
 * same window. It also records the visibility of the MAINWINDOW-type window, adds the
 * single-desktop choice only when one was given, and attaches the license lists from the
 * disconnect information.
 */
using System.Collections.Generic;
using System.Linq;
using Rennetor.NData;

namespace IxteTia.Bridge {
    class InitializeCommand : Rennetor.Command.BasicInitializeCommand {
        public bool MainDesktopVisible { get; private set; }

        public InitializeCommand(bool singleProcess, bool? singleDesktop, string[] prefProps, string[] prefValues,
            NDisconnectInfo disconnectInfo)
            : base(CommandType.INITIALIZE, true, prefProps, prefValues) {

            List<string> currentWindows = new List<string>();
            List<string> currentTags = new List<string>();
            List<bool> visibleList = new List<bool>();
            List<string[]> optionalViewsList = new List<string[]>();
            foreach (MainWindow mw in App.DesktopApplication.WindowManager) {
                currentWindows.Add(mw.WindowType);
                currentTags.Add(mw.Tag);
                visibleList.Add(mw.MainView.GetVisible());
                List<string> ovs = mw.MainView.GetOpenOptionalViews();
                // A window with no open-views list contributes a null entry, which keeps all four
                // arrays aligned.
                optionalViewsList.Add(ovs == null ? null : ovs.ToArray());
            }
            // If several windows have type MAINWINDOW, the last one decides MainDesktopVisible; if
            // there are none, it stays false.
            for (int i = 0; i < currentWindows.Count; i++) {
                if (currentWindows[i] == "MAINWINDOW") {
                    this.MainDesktopVisible = visibleList[i];
                }
            }

            AddParameter("WindowTypes", currentWindows.ToArray());
            AddParameter("WindowTags", currentTags.ToArray());
            AddParameter("Visible", visibleList.ToArray());
            AddParameter("OpenViews", optionalViewsList.ToArray());
            if (singleDesktop != null)
                AddParameter("UseSingleDesktop", singleDesktop.Value);

            // Information needed for graceful shutdown in case the connection terminates abnormally.
            if (disconnectInfo != null) {
                AddParameter("Licenses", disconnectInfo.Licenses);
                AddParameter("BlockedLicenses", disconnectInfo.BlockedLicenses);
                AddParameter("NoTestLicenses", disconnectInfo.NoTestLicenses);
            }
        }
    }
}
