/*
 * Reports whether a method editor view can currently undo and redo.
 */
namespace IxteTia.Bridge
{
    public class MethodEditorUndoStackCommand : MainWindowCommand
    {
        public MethodEditorUndoStackCommand(
                MainWindow mainWindow, string viewTag, bool canUndo, bool canRedo) :
                base(mainWindow, CommandType.METHODEDITORUNDOCHANGE)
        {
            AddParameter("ViewTag", viewTag);
            AddParameter("CanUndo", canUndo);
            AddParameter("CanRedo", canRedo);
        }
    }
}
