/*
 * Carries two string arrays, Props and Values, both null until set.
 */
namespace Rennetor.NData
{
	public partial class NPreferenceChange
	{
		public string[] Props
		{ get; set; }

		public string[] Values
		{ get; set; }
	}
}
