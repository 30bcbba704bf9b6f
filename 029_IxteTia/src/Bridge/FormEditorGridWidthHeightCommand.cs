/*
 * Reports a new grid row height or column width for a view; IsWidth tells which of the two Size
 * applies to.
 */
namespace IxteTia.Bridge
{
    public class FormEditorGridWidthHeightCommand : MainWindowCommand
    {
        public FormEditorGridWidthHeightCommand(MainWindow mainWindow,
                string viewID, bool width, int size) :
                base(mainWindow, CommandType.FORMEDITORGRIDWIDTHHEIGHT)
        {
            AddParameter("ViewContainer", viewID);
            AddParameter("IsWidth", width);
            AddParameter("Size", size);
        }
    }
}
