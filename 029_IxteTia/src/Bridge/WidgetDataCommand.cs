using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace IxteTia.Bridge {
	/// <summary>
	/// BridgeCommand sent to Java with the position and size data of widgets.
	/// </summary>
	public class WidgetDataCommand : MainWindowCommand {
		public WidgetDataCommand(MainWindow mainWindow, List<string> tags, List<int> left, List<int> top,
				List<int> width, List<int> height, string error) :
			base(mainWindow, Rennetor.Command.BridgeCommand.CommandType.WIDGETDATA) {
			if (error != null) {
				AddParameter("Error", error);
			}
			AddParameter("Tags", tags.ToArray());
			AddParameter("Left", left.ToArray());
			AddParameter("Top", top.ToArray());
			AddParameter("Width", width.ToArray());
			AddParameter("Height", height.ToArray());
		}

		/// <summary>
		/// Used to recover info in FormEditorWidgets after the model has been loaded
		/// </summary>
		/// <param name="mainWindow"></param>
		/// <param name="openEditors"></param>
		/// <param name="error"></param>
		public WidgetDataCommand(MainWindow mainWindow, IEnumerable<string> openEditors, string error) :
				base(mainWindow, Rennetor.Command.BridgeCommand.CommandType.WIDGETDATA) {
			if (error != null) {
				AddParameter("Error", error);
			}
			if (openEditors != null) {
				AddParameter("OpenEditors", openEditors.ToArray());
			}
		}

		/// <summary>
		/// Avoid deadlock in tests
		/// </summary>
		/// <returns></returns>
		public override bool IsBlocking() {
			return false;
		}
	}
}
