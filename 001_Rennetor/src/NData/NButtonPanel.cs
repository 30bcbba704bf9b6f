namespace Rennetor.NData
{
	/// <summary>
	/// Represents panels shown on the lower right corner of a ModelUI, and that can contain buttons.
	/// </summary>	
	public class NButtonPanel : NContainer {

		/// <summary>
		/// Constructor.
		/// </summary>
		public NButtonPanel() {
		}
	}
}
