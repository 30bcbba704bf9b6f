using System;

namespace IxteTia.Bridge
{
    /// <summary>
    /// The answer of a dialog the server asked for: the command that reports it back, and the
    /// exception it ended with, if any.
    /// </summary>
    public interface IBridgeDialogResponse
    {
        DialogResponseCommand GetResponseCommand(MainWindow mainWindow);

        Exception GetException();
    }
}
