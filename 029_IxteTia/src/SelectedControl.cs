/*
 * Records a selected form-editor widget, its control and its starting position and size, with
 * equality decided by the widget's EntityPath alone, so selections of one entity match whatever
 * their start geometry.
 */
using System.Windows;
using IxteTia.FormEditor;

namespace IxteTia
{
    public struct SelectedControl
    {
        public FormEditorWidget EditorWidget;
        public FrameworkElement Control;
        public double StartX;
        public double StartY;
        public double StartWidth;
        public double StartHeight;

        public override bool Equals(object obj)
        {
            if (!(obj is SelectedControl))
                return false;
            SelectedControl sc = (SelectedControl)obj;
            // Two selections without widgets are equal; one missing widget makes them unequal.
            if ((EditorWidget == null) && (sc.EditorWidget == null))
                return true;
            else if ((EditorWidget == null) || (sc.EditorWidget == null))
                return false;
            else
                return EditorWidget.EntityPath == sc.EditorWidget.EntityPath;
        }

        public override int GetHashCode()
        {
            // Returns 0 for a null widget, so all widgetless selections share one hash.
            if (EditorWidget == null)
                return 0;
            return EditorWidget.EntityPath.GetHashCode();
        }
    }
}
