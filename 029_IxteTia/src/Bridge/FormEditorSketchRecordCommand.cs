using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace IxteTia.Bridge {
	/// <summary>
	/// BridgeCommand for recording changes in the Form Editor sketch
	/// </summary>
	public class FormEditorSketchRecordCommand : MainWindowCommand {
		/// <summary>
		/// The record type
		/// </summary>
		public enum Type { MOVE, RESIZEWIDTH, RESIZEHEIGHT, SELECT, MULTISELECT, MARGIN };
		/// <summary>
		/// A move
		/// </summary>
		/// <param name="mainWindow"></param>
		/// <param name="controls"></param>
		/// <param name="type"></param>
		public FormEditorSketchRecordCommand(MainWindow mainWindow, ICollection<SelectedControl> controls,
				Type type) :
			base(mainWindow, Rennetor.Command.BridgeCommand.CommandType.FORMEDITORSKETCH) {
			List<string> entityPaths = new List<string>();
			List<int> left = new List<int>();
			List<int> top = new List<int>();
			foreach (var control in controls) {
				entityPaths.Add(control.EditorWidget.EntityPath);
				// Sketch stores left without margin
				left.Add((int)Canvas.GetLeft(control.Control) - 20);
				top.Add((int)Canvas.GetTop(control.Control) - 20);
			}
			AddParameter("EntityPaths", entityPaths.ToArray());
			AddParameter("Left", left.ToArray());
			AddParameter("Top", top.ToArray());
			AddParameter("Type", type.ToString());
		}
		/// <summary>
		/// Grid resize
		/// </summary>
		/// <param name="mainWindow"></param>
		/// <param name="delta"></param>
		/// <param name="type"></param>
		public FormEditorSketchRecordCommand(MainWindow mainWindow, int delta, Type type) :
			base(mainWindow, Rennetor.Command.BridgeCommand.CommandType.FORMEDITORSKETCH) {
			AddParameter("Delta", delta);
			AddParameter("Type", type.ToString());
		}
		/// <summary>
		/// Selection record
		/// </summary>
		/// <param name="mainWindow"></param>
		/// <param name="widget"></param>
		/// <param name="select"></param>
		/// <param name="clearOthers"></param>
		public FormEditorSketchRecordCommand(MainWindow mainWindow, IxteTia.FormEditor.FormEditorWidget widget,
						bool select, bool clearOthers, Type type) :
			base(mainWindow, Rennetor.Command.BridgeCommand.CommandType.FORMEDITORSKETCH) {
			AddParameter("EntityPath", widget.EntityPath);
			AddParameter("Select", select);
			AddParameter("Clear", clearOthers);
			AddParameter("Type", type.ToString());
		}
		/// <summary>
		/// Multiple widgets maybe delete
		/// </summary>
		/// <param name="mainWindow"></param>
		/// <param name="controls"></param>
		/// <param name="type"></param>
		public FormEditorSketchRecordCommand(MainWindow mainWindow,
				ICollection<IxteTia.FormEditor.FormEditorWidget> controls, Type type) :
			base(mainWindow, Rennetor.Command.BridgeCommand.CommandType.FORMEDITORSKETCH) {
			List<string> entityPaths = new List<string>();
			foreach (var control in controls) {
				entityPaths.Add(control.EntityPath);
			}
			AddParameter("EntityPaths", entityPaths.ToArray());
			AddParameter("Type", type.ToString());
		}
		/// <summary>
		/// Grid margin change
		/// </summary>
		/// <param name="mainWindow"></param>
		/// <param name="newMargin"></param>
		/// <param name="horizontal"></param>
		/// <param name="type"></param>
		public FormEditorSketchRecordCommand(MainWindow mainWindow, int newMargin, bool horizontal, Type type) :
			base(mainWindow, Rennetor.Command.BridgeCommand.CommandType.FORMEDITORSKETCH) {
			AddParameter("Margin", newMargin);
			AddParameter("Horizontal", horizontal);
			AddParameter("Type", type.ToString());
		}
	}
}
