/*
 * Builds the command that adds a recording step for the main window: an X-command name, an
 * optional view tag, an identifier and any extra name/value pairs.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

using Rennetor.Command;
using IxteTia.Controls;
using IxteTia.Util;

namespace IxteTia.Bridge
{
    public class AddRecordingCommand : MainWindowCommand
    {
        public enum XCommand
        {
            setToolbarContext
        }

        public AddRecordingCommand(MainWindow mainWindow, XCommand xCommand, string viewTag, string identifier, string[] parameterValuePairs)
            : base(mainWindow, CommandType.ADDRECORDING)
        {
            AddParameter("XCommand", xCommand.ToString());
            // A null view tag leaves out the ViewTag parameter entirely, rather than sending it
            // empty.
            if (viewTag != null)
            {
                AddParameter("ViewTag", viewTag);
            }
            AddParameter("Identifier", identifier);
            if (parameterValuePairs != null)
            {
                // The flat array is read in steps of two, name then value; for example
                // {"a","1","b","2"} adds a=1 and b=2.
                for (int i = 0; i < parameterValuePairs.Length; i+=2)
                {
                    AddParameter(parameterValuePairs[i], parameterValuePairs[i + 1]);
                }
            }
        }
    }
}
