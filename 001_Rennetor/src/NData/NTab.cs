/*
 * One tab: its tag, its title, two shared group size flags and the single NWidget held as its
 * content.
 */
namespace Rennetor.NData
{
	public class NTab
	{
		public string Tag
		{ get; set; }

		public string Title
		{ get; set; }

		public bool SharedHorizontalGroupSize
		{ get; set; }
		
		public bool SharedVerticalGroupSize
		{ get; set; }

		public NWidget Content
		{ get; set; }
	}
}
