/*
 * Distinguishes server commands aimed at the GUI from background ones.
 */
namespace Rennetor.NData
{
	public enum ServerCommandType
	{
		GUI,
		BACKGROUND
	}
}
