/*
 * Appends parse error details to the log of the topmost main window by running an AppendLogCommand
 * through that window's command manager.
 */
using Rennetor.Command;
using IxteTia.Bridge;

namespace IxteTia.TextRenderer{
    class CsTextRendererErrorLogger {
        public static void Log(CsTextRenderer.ErrorInfo errorInfo) {
            MainWindow win = App.DesktopApplication.WindowManager.GetTopMostWindow();
            win.CommandManager.Run(new AppendLogCommand(win, errorInfo));
        }
    } 
}
