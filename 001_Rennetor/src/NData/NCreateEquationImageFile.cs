namespace Rennetor.NData
{
	/// <summary>
	/// Class for the create equation image file dialog.
	/// </summary>	
	public class NCreateEquationImageFile : NFileTransfer {
		/// <summary>
		/// Gets/Sets the file path.
		/// </summary>
		public string FilePath {
			get;
			set;
		}
		
		/// <summary>
		/// Gets/Sets the equation.
		/// </summary>
		public string Equation {
			get;
			set;
		}
	}
}
