/*
 * Builds the command that appends an entry to the log, either as a plain message or as a text
 * renderer error described by its parse details.
 */
using IxteTia.TextRenderer;

namespace IxteTia.Bridge
{
    public class AppendLogCommand : MainWindowCommand
    {
        public AppendLogCommand(MainWindow mainWindow, string message)
            : base(mainWindow, CommandType.APPENDLOG)
        {
            AddParameter("Message", message);
        }

        public AppendLogCommand(MainWindow mainWindow, CsTextRenderer.ErrorInfo errorInfo)
            : base(mainWindow, CommandType.APPENDLOG)
        {
            // The LogType marker is added only for renderer errors; the plain message constructor
            // sends Message alone.
            AddParameter("LogType", "TextRendererLog");
            AddParameter("ParseError", errorInfo.ParseError);
            AddParameter("ParseErrorMessage", errorInfo.ParseErrorMessage);
            AddParameter("ParseString", errorInfo.ParseString);
            AddParameter("ParseErrorPosition", errorInfo.ParseErrorPosition);
            AddParameter("ErrorType", errorInfo.ErrorType);
        }
    }
}
