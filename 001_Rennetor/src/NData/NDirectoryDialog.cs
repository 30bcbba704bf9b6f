/*
 * Directory dialog settings; the constructor sets Title, Description and StartLocation to empty
 * strings rather than null.
 */
namespace Rennetor.NData
{
	public class NDirectoryDialog : NDialog
	{
		public NDirectoryDialog()
		{
			StartLocation = "";
			Title = "";
			Description = "";
		}
		
		public string Title
		{ get; set; }

		public string Description
		{ get; set; }

		public string StartLocation
		{ get; set; }
	}
}
