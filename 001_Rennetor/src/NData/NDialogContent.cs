/*
 * Holds at most one dialog of any of the supported kinds in a single field. Each typed setter
 * stores into that field, replacing whatever was there, and each typed getter casts it back.
 */
namespace Rennetor.NData
{
	public class NDialogContent
	{
		/// <summary>
		/// Shared by all seven typed properties, so the last one set wins.
		/// </summary>
		private NDialog dialog;
		
		public NQuestionDialog QuestionDialog
		{
			// Five of the typed getters are private, so outside code reads the dialog back only
			// through ErrorDialog, DialogView or GetDialog.
			private get
			{ return (NQuestionDialog) dialog; }
			set
			{ dialog = value; }
		}
		
		public NRequestDialog RequestDialog
		{
			private get
			{ return (NRequestDialog) dialog; }
			set
			{ dialog = value; }
		}
		
		public NFileDialog FileDialog
		{
			private get
			{ return (NFileDialog) dialog; }
			set
			{ dialog = value; }
		}
		
		public NDirectoryDialog DirectoryDialog
		{
			private get
			{ return (NDirectoryDialog) dialog; }
			set
			{ dialog = value; }
		}
		
		public NMessageDialog MessageDialog
		{
			private get
			{ return (NMessageDialog) dialog; }
			set
			{ dialog = value; }
		}
		
		public NErrorDialog ErrorDialog
		{
			// The cast gives null when no dialog is held and throws InvalidCastException when the
			// held dialog is of another type.
			get
			{ return (NErrorDialog) dialog; }
			set
			{ dialog = value; }
		}
		
		public NDialogView DialogView
		{
			get
			{ return (NDialogView) dialog; }
			set
			{ dialog = value; }
		}
		
		public bool HasDialog()
		{
			return dialog != null;
		}

		public NDialog GetDialog()
		{
			return dialog;
		}
		
		public bool IsDialogView()
		{
			return HasDialog() && (dialog is NDialogView);
		}
	}
}
