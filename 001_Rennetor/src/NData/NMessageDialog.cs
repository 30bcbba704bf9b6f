/*
 * Message dialog data whose Title and Message start as empty strings.
 */
namespace Rennetor.NData
{
	public class NMessageDialog : NDialog
	{
		public NMessageDialog()
		{
			Title = "";
			Message = "";
		}

		public string Title
		{ get; set; }
		
		public string Message
		{ get; set; }
	}
}
