/*
 * A widget with only a Height and a Width, both 0 until set.
 */
namespace Rennetor.NData
{
	public class NFiller : NWidget
	{
		public int Height { get; set; }

		public int Width { get; set; }
	}
}
