using System;
using System.Linq;

using IxteTia.Help;

namespace IxteTia.Bridge {
    /// <summary>
    /// Command for fetching the help system context, normally sent from the server to the client
    /// but can also be launced in desktop mode.
    /// </summary>
    public class GetContextHelpCommand : MainWindowCommand {
        /// <param name="mainWindow">The current main window</param>
        /// <param name="guiContext">The current GUI context</param>
        /// <param name="docMarker">The wiki similar doc marker</param>
        /// <param name="refreshOnly">Signals if the help window only should be refreshed</param>
        /// <param name="focusChanged">Indicates that the help context has mouse focus (in desktop mode)</param>
        /// <param name="synchWithHelpInThisWindow">Name of MainWindow to synchronize toc position (in desktop mode)</param>
        public GetContextHelpCommand(MainWindow mainWindow, GUIContext guiContext, string docMarker, 
                                     bool refreshOnly, bool focusChanged, string synchWithHelpInThisWindow)
            : base(mainWindow, CommandType.GETCONTEXTHELP) {

            AddParameter("GUIContext", guiContext.ToString().ToUpperInvariant());
            AddParameter("DocMarker", docMarker);
            AddParameter("RefreshOnly", refreshOnly);
            if (focusChanged)
                AddParameter("FocusChanged", true);
            if (synchWithHelpInThisWindow != null)
                AddParameter("SynchWithHelpInThisWindow", synchWithHelpInThisWindow);
        }
    }
}
