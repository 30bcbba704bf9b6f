/*
 * Asks the client to open the method editor for an entity, at a line passed as a string.
 */
namespace IxteTia.Bridge
{
    public class MethodEditorOpenCommand : MainWindowCommand
    {
        public MethodEditorOpenCommand(MainWindow mainWindow, string entityPath, string line) :
                base(mainWindow, CommandType.METHODEDITOROPEN)
        {
            AddParameter("EntityPath", entityPath);
            AddParameter("Line", line);
        }
    }
}
