/*
 * An NGridPanel with one extra flag, IsChecked, which is false until set.
 */
namespace Rennetor.NData
{
	public class NCheckBorderPanel : NGridPanel
	{

		public bool IsChecked
		{ get; set; }
	}
}
