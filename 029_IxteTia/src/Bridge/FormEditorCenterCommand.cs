/*
 * Sends the form editor's center as one parameter, a two-element array [x, y].
 */
namespace IxteTia.Bridge
{
    public class FormEditorCenterCommand : MainWindowCommand
    {
        public FormEditorCenterCommand(MainWindow mainWindow, int x, int y) :
                base(mainWindow, CommandType.FORMEDITORCENTER)
        {
            AddParameter("EditorCenter", new int[] { x, y });
        }

        public override bool IsBlocking()
        {
            return false;
        }
    }
}
