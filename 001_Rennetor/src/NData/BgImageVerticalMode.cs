/*
 * Vertical background-image modes: repeat, fill, or align top, center or bottom.
 */
namespace Rennetor.NData
{
	public enum BgImageVerticalMode
	{
		REPEAT,
		FILL,
		TOP,
		CENTER,
		BOTTOM
	}
}
