/*
 * Factory contract that creates a renderer event from an integer event type.
 */
namespace Rennetor.NData
{
	public interface IRendererEventFactory
	{
		IRendererEvent createEvent(int eventType);
	}
}
