namespace Rennetor.NData
{
	/// <summary>
	/// Represents an error dialog.
	/// </summary>	
	public class NErrorDialog : NDialog {
		/// <summary>
		/// Gets/Sets the exception.
		/// </summary>
		public NException Exception {
			get;
			set;
		}
	}
}
