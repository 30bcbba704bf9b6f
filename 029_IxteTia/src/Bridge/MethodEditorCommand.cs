using System;
using System.Collections.Generic;
using System.Linq;

namespace IxteTia.Bridge {
	/// <summary>
	/// BridgeCommand sent to Java to request the content of a specific Method Editor TextView.
	/// </summary>
	public class MethodEditorCommand : MainWindowCommand {
		private bool isBlocking = true;

		public MethodEditorCommand(MainWindow mainWindow, string viewTag, bool? focus = null, string code = null,
				Tuple<int, int> selection = null, Tuple<int, int> displayInterval = null, int[] breakpoints = null,
				bool isBlocking = true, IEnumerable<Tuple<int, int>> foldedRanges = null) :
			base(mainWindow, Rennetor.Command.BridgeCommand.CommandType.METHODEDITOR) {
			this.isBlocking = isBlocking; // Need to wait for reply if isBlocking is true
			AddParameter("ViewTag", viewTag);

			// Paste can insert a new line in the editor. Set the clipboard before so we can insert that too.
			if (isBlocking) {
				AddClipBoardText();
			}
			if (focus != null) {
				AddParameter("Focus", focus.Value);
			}
			if (code != null) {
				AddParameter("SourceCode", code);
			}
			if (selection != null) {
				AddParameter("SelectionStart", selection.Item1);
				AddParameter("SelectionEnd", selection.Item2);
			}
			if (displayInterval != null) {
				AddParameter("DisplayIntervalStart", displayInterval.Item1);
				AddParameter("DisplayIntervalEnd", displayInterval.Item2);
			}
			if (breakpoints != null) {
				AddParameter("Breakpoints", breakpoints);
			}
			if (foldedRanges != null) {
				AddParameter("FoldedRanges", foldedRanges.Select(t => new int[] { t.Item1, t.Item2 }).ToArray());
			}
		}

		/// <summary>
		/// Overrides the BridgeCommand method to make sure that getting the string content of a Method Editor TextView is NOT 
		/// removed from the outgoing command queue.
		/// The Method Editor can request to delete widgets since the implementation of the ME Java object is connected
		/// to the "mye_text" property of a java model object which in turn want to clean up its widgets
		/// when the method is deleted.
		/// When the editor then gets a request to show which involves some asynch operation we do not always handle this
		/// well enough. If the command is removed in the Dispose method then we allow the widget it needs to stay around.
		/// </summary>
		/// <returns><code>true</code> always</returns>
		public override bool IgnoreAfterDispose() {
			return true;
		}

		/// <summary>
		/// Make isBlocking configurable and false for some calls
		/// </summary>
		/// <returns>isBlocking</returns>
		public override bool IsBlocking() {
			return isBlocking;
		}
	}
}
