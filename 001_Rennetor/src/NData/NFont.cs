/*
 * Plain font data: a name, an int size and an int style.
 */
namespace Rennetor.NData
{
	public class NFont
	{
		public string Name
		{ get; set; }

		public int Size
		{ get; set; }

		public int Style
		{ get; set; }
	}
}
