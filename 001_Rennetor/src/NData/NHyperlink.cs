namespace Rennetor.NData
{
	/// <summary>
	/// Represents a link to a web page.
	/// </summary>	
	public class NHyperlink : NWidget {
		/// <summary>
		/// Constructor.
		/// </summary>
		public NHyperlink() {}

		/// <summary>
		/// Gets/Sets the text.
		/// </summary>
		public string Text {
			get;
			set;
		}
		
		/// <summary>
		/// Gets/Sets the URL.
		/// </summary>
		public string Url {
			get;
			set;
		}
	}
}
