/*
 * Horizontal background-image modes: repeat, fill, or align left, center or right.
 */
namespace Rennetor.NData
{
	public enum BgImageHorizontalMode
	{
		REPEAT,
		FILL,
		LEFT,
		CENTER,
		RIGHT
	}
}
