/*
 * Reports a double click on an entity in the form editor, along with whether Alt or Ctrl was held.
 */
namespace IxteTia.Bridge
{
    public class FormEditorDoubleClickCommand : MainWindowCommand
    {
        public FormEditorDoubleClickCommand(MainWindow mainWindow,
                string entityPath, bool altClick, bool ctrlClick) :
                base(mainWindow, CommandType.FORMEDITORDOUBLECLICK)
        {
            AddParameter("EntityPath", entityPath);
            AddParameter("AltClick", altClick);
            AddParameter("CtrlClick", ctrlClick);
        }
    }
}
