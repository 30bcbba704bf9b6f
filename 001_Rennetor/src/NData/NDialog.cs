namespace Rennetor.NData
{
	/// <summary>
	/// Superclass for all dialog descriptions.
	/// </summary>	
	public abstract class NDialog {

		/// <summary>
		/// Constructor.
		/// </summary>
		protected NDialog() {
		}
	}
}
