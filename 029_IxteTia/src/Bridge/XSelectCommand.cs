/*
 * Builds selection commands in three shapes: GEOMENTITY with int entity IDs, OBJECT with string
 * names, and OBJECTENTITY with string rows. Each shape has SELECT, CONFIRM and SELECTCONFIRM
 * forms, and the last takes separate selection and confirm lists. Operation and SelectionType are
 * sent as enum names, and TargetAxis only when it is non-null.
 */
using System.Windows;

namespace IxteTia.Bridge {
	/**
	 * Use this command to transmit an X selection command.
	 */
	public class XSelectCommand : MainWindowCommand {
		public enum SelectionOperation {
			SELECT,
			CONFIRM,
			SELECTCONFIRM
		}

		public enum SelectionType {
			GEOMENTITY,
			OBJECT,
			OBJECTENTITY
		}

		/// <summary>
		/// Combined form for entity IDs. Dimension is always sent, even when negative.
		/// </summary>
		public XSelectCommand(MainWindow mainWindow, int eDim, int[] select, int[] confirm, string targetAxis) 
							: base(mainWindow, CommandType.XSELECT) {
			AddParameter("Operation", SelectionOperation.SELECTCONFIRM.ToString());
			AddParameter("Selection", select);   // select is selection vs. confirm which is user input
			AddParameter("Confirm", confirm);
			AddParameter("SelectionType", SelectionType.GEOMENTITY.ToString());
			AddParameter("Dimension", eDim);
			if (targetAxis != null)
				AddParameter("TargetAxis", targetAxis);
		}

		/// <summary>
		/// Confirm-only form for entity IDs. The IDs go under Selection, Dimension is always sent,
		/// and no Confirm parameter is added.
		/// </summary>
		public XSelectCommand(MainWindow mainWindow, int eDim, int[] entities, string targetAxis)
							: base(mainWindow, CommandType.XSELECT) {
			AddParameter("Operation", SelectionOperation.CONFIRM.ToString());
			AddParameter("Selection", entities);
			AddParameter("SelectionType", SelectionType.GEOMENTITY.ToString());
			AddParameter("Dimension", eDim);
			if (targetAxis != null)
				AddParameter("TargetAxis", targetAxis);
		}

		/// <summary>
		/// Select form for entity IDs. Dimension is left out when eDim is -1 or lower, so -1 sends
		/// none while 0 sends 0. Confirm is sent, as false, only when confirm is false.
		/// </summary>
		public XSelectCommand(MainWindow mainWindow, int eDim, int[] entities, bool confirm, string targetAxis)
							: base(mainWindow, CommandType.XSELECT) {
			AddParameter("Operation", SelectionOperation.SELECT.ToString());
			AddParameter("SelectionType", SelectionType.GEOMENTITY.ToString());
			AddParameter("Selection", entities);
			if (eDim > -1)
				AddParameter("Dimension", eDim);
			if (!confirm)
				AddParameter("Confirm", false);
			if (targetAxis != null)
				AddParameter("TargetAxis", targetAxis);
		}

		/// <summary>
		/// Select form for object names. It sends no Dimension, and Confirm only as false.
		/// </summary>
		public XSelectCommand(MainWindow mainWindow, string[] objects, bool confirm, string targetAxis)
							: base(mainWindow, CommandType.XSELECT) {
			AddParameter("Operation", SelectionOperation.SELECT.ToString());
			AddParameter("SelectionType", SelectionType.OBJECT.ToString());
			AddParameter("Selection", objects);
			if (!confirm)
				AddParameter("Confirm", false);
			if (targetAxis != null)
				AddParameter("TargetAxis", targetAxis);
		}

		/// <summary>
		/// Confirm-only form for object names, with neither Dimension nor Confirm.
		/// </summary>
		public XSelectCommand(MainWindow mainWindow, string[] objects, string targetAxis)
							: base(mainWindow, CommandType.XSELECT) {
			AddParameter("Operation", SelectionOperation.CONFIRM.ToString());
			AddParameter("SelectionType", SelectionType.OBJECT.ToString());
			AddParameter("Selection", objects);
			if (targetAxis != null)
				AddParameter("TargetAxis", targetAxis);
		}

		/// <summary>
		/// Combined form for object names. Unlike the entity forms, it never sends a Dimension.
		/// </summary>
		public XSelectCommand(MainWindow mainWindow, string[] select, string[] confirm, string targetAxis)
							: base(mainWindow, CommandType.XSELECT) {
			AddParameter("Operation", SelectionOperation.SELECTCONFIRM.ToString());
			AddParameter("Selection", select);   // select is selection vs. confirm which is user input
			AddParameter("Confirm", confirm);
			AddParameter("SelectionType", SelectionType.OBJECT.ToString());
			if (targetAxis != null)
				AddParameter("TargetAxis", targetAxis);
		}


		/// <summary>
		/// Select form for object rows. Dimension is always sent, and Confirm only when false.
		/// </summary>
		public XSelectCommand(MainWindow mainWindow, int eDim, string[][] objects, bool confirm, string targetAxis)
							: base(mainWindow, CommandType.XSELECT) {
			AddParameter("Operation", SelectionOperation.SELECT.ToString());
			AddParameter("SelectionType", SelectionType.OBJECTENTITY.ToString());
			AddParameter("Selection", objects);
			AddParameter("Dimension", eDim);
			if (!confirm)
				AddParameter("Confirm", false);
			if (targetAxis != null)
				AddParameter("TargetAxis", targetAxis);
		}

		/// <summary>
		/// Same as the previous select form, but without any Dimension.
		/// </summary>
		public XSelectCommand(MainWindow mainWindow, string[][] objects, bool confirm, string targetAxis)
							: base(mainWindow, CommandType.XSELECT) {
			AddParameter("Operation", SelectionOperation.SELECT.ToString());
			AddParameter("SelectionType", SelectionType.OBJECTENTITY.ToString());
			AddParameter("Selection", objects);
			if (!confirm)
				AddParameter("Confirm", false);
			if (targetAxis != null)
				AddParameter("TargetAxis", targetAxis);
		}

		/// <summary>
		/// Confirm-only form for object rows. Dimension is sent only when eDim is above -1.
		/// </summary>
		public XSelectCommand(MainWindow mainWindow, int eDim, string[][] objects, string targetAxis)
							: base(mainWindow, CommandType.XSELECT) {
			AddParameter("Operation", SelectionOperation.CONFIRM.ToString());
			AddParameter("Selection", objects);
			AddParameter("SelectionType", SelectionType.OBJECTENTITY.ToString());
			if (eDim > -1)
				AddParameter("Dimension", eDim);
			if (targetAxis != null)
				AddParameter("TargetAxis", targetAxis);
		}

		/// <summary>
		/// Combined form for object rows. Dimension is sent only when eDim is above -1, whereas the
		/// int-ID combined form sends it unconditionally.
		/// </summary>
		public XSelectCommand(MainWindow mainWindow, int eDim, string[][] select, string[][] confirm, string targetAxis)
							: base(mainWindow, CommandType.XSELECT) {
			AddParameter("Operation", SelectionOperation.SELECTCONFIRM.ToString());
			AddParameter("Selection", select);   // select is selection vs. confirm which is user input
			AddParameter("Confirm", confirm);
			AddParameter("SelectionType", SelectionType.OBJECTENTITY.ToString());
			if (eDim > -1)
				AddParameter("Dimension", eDim);
			if (targetAxis != null)
				AddParameter("TargetAxis", targetAxis);
		}
	}
}
