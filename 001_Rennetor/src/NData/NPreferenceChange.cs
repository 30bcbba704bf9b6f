namespace Rennetor.NData
{
	public class NPreferenceChange
	{
		public string[] Props
		{ get; set; }

		public string[] Values
		{ get; set; }
	}
}
