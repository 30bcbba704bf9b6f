/*
 * Plain holder for code completion suggestions: a Count plus parallel string arrays, with nothing
 * here tying Count to the array lengths.
 */
namespace Rennetor.NData
{
	/// <summary>
	/// Represents code completion suggestions.
	/// </summary>	
	public class NCompletionSuggestions {
   		/// <summary>
		/// Constructor.
		/// </summary>
		public NCompletionSuggestions() {}

		public int Count {
			get;
			set;
		}
		public string[] Text {
			get;
			set;
		}
		public string[] InsertBefore {
			get;
			set;
		}
		public string[] InsertAfter {
			get;
			set;
		}
		public string[] Description {
			get;
			set;
		}
		public string[] HelpLink {
			get;
			set;
		}
		public string[] Icons {
			get;
			set;
		}
	}
}
