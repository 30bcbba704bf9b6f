using System.Collections.Generic;
using MineLia;
using IxteTia.FormEditor;

namespace IxteTia.Bridge {
	internal class FormEditorWidgetChangeCommand : MainWindowCommand {
		/// <summary>
		/// Constructor for widget z-order changes and drag and drop.
		/// </summary>
		/// <param name="mainWindow"></param>
		/// <param name="viewID">the view that hosts the editorwidgets</param>
		/// <param name="editorWidgets">the z-sorted widgets that are changed</param>
		/// <param name="selectedEditorWidgets">the widgets that are selected of editorWidgets</param>
		/// <param name="horizontalMargin">The left and right margin</param>
		/// <param name="verticalMargin">The top and bottom margin</param>
		/// <param name="lastClickedWidget"></param>
		/// <param name="hasResizedWidgetHorizontally"></param>
		/// <param name="hasResizedWidgetVertically"></param>
		/// <param name="addToUndoStack">whether changes added to undo stack or not</param>
		/// <param name="updateTreeSelect"></param>
		public FormEditorWidgetChangeCommand(MainWindow mainWindow, string viewID, List<FormEditorWidget> editorWidgets,
				List<FormEditorWidget> selectedEditorWidgets, int horizontalMargin, int verticalMargin,
				FormEditorWidget lastClickedWidget,
				bool hasResizedWidgetHorizontally, bool hasResizedWidgetVertically, bool addToUndoStack,
				bool updateTreeSelect) :
			base(mainWindow, Rennetor.Command.BridgeCommand.CommandType.FORMEDITOR) {
			// Re-z-order the widgets
			if (selectedEditorWidgets.Contains(lastClickedWidget)) {
				editorWidgets.Remove(lastClickedWidget);
				editorWidgets.Insert(0, lastClickedWidget);
			}

			// Add lists for parameters
			List<string> entityPaths = new List<string>();
			List<string> selected = new List<string>();
			List<int> xpos = new List<int>();
			List<int> ypos = new List<int>();
			List<int> zpos = new List<int>();
			List<int> width = new List<int>();
			List<int> height = new List<int>();

			// Go through the widgets in z-order
			foreach (var widget in editorWidgets) {
				if (widget.Widget.IsLoaded) {
					// Widget
					xpos.Add(widget.XPos);
					ypos.Add(widget.YPos);
					zpos.Add(widget.ZPos);
					width.Add(widget.Width);
					height.Add(widget.Height);
					// The selection state
					entityPaths.Add(widget.EntityPath);
					selected.Add(selectedEditorWidgets.Contains(widget) ? "on" : "off");
				}
			}

			AddParameter("ViewContainer", viewID);
			AddParameter("EntityPaths", entityPaths.ToArray());
			AddParameter("Selected", selected.ToArray());
			AddParameter("Xpos", xpos.ToArray());
			AddParameter("Ypos", ypos.ToArray());
			AddParameter("Zpos", zpos.ToArray());
			AddParameter("Width", width.ToArray());
			AddParameter("Height", height.ToArray());
			AddParameter("HorizontalMargin", horizontalMargin);
			AddParameter("VerticalMargin", verticalMargin);
			AddParameter("ResizedHorizontally", hasResizedWidgetHorizontally);
			AddParameter("ResizedVertically", hasResizedWidgetVertically);
			AddParameter("AddToUndo", addToUndoStack);
			AddParameter("TreeSelect", updateTreeSelect);
		}
	}
}
