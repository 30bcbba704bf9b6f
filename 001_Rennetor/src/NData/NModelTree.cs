namespace Rennetor.NData
{
	/// <summary>
	/// Represents a model tree.
	/// </summary>	
	public class NModelTree : NWidget {

		/// <summary>
		/// Constructor.
		/// </summary>
		public NModelTree() {
		}
	}
}
