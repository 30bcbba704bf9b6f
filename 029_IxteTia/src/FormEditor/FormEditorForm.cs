namespace IxteTia.FormEditor {
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// This class models the form editor on the UI side (using UI side widgets and so forth).
    /// </summary>
    public class FormEditorForm : FormEditorNDataWidget {
        // The canvas on which the widgets are placed.
        public Canvas Canvas { get; set; }

        // A map of entity names to widgets.
        public Dictionary<string, FormEditorWidget> Widgets = new Dictionary<string, FormEditorWidget>();

        // Info for the root widget layout.
        public GridInfo GridInfo { get; set; }

        // The Type of Form editor form (Graphics, Settings GUI)
        public string Type { get; private set; }

        public FormEditorForm(Rennetor.NData.NFormEditor nData, MainWindow mainWindow) : base(nData.Container, mainWindow, false) {
            Type = nData.Container.Type;
            Canvas = new Canvas();
            this.GridInfo = new GridInfo(nData);
            this.LayoutInfo = new LayoutInfo() { Row = 0, Column = 0, RowSpan = 1, ColumnSpan = 1 };
        }
    }
}
