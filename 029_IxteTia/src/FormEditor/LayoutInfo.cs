using System.Windows;

namespace IxteTia.FormEditor
{
    /// <summary>
    /// A class to hold all the layout info that formHandler needs
    /// </summary>
    public class LayoutInfo
    {
        public int Row { get; set; }
        public int Column { get; set; }

        public int RowSpan { get; set; }
        public int ColumnSpan { get; set; }

        public HorizontalAlignment HAlign { get; set; }
        public VerticalAlignment VAlign { get; set; }
    }
}
