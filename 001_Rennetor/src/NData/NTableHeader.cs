/*
 * Sets the Header text of one column, given by index.
 */
namespace Rennetor.NData
{
	public class NTableHeader
	{
		public int Column
		{ get; set; }

		public string Header
		{ get; set; }
	}
}
