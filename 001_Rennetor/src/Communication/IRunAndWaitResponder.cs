/*
 * Single-method callback taking a CommandAnswer, passed to IBridgeCommandManager.RunAndWait.
 */
namespace Rennetor.Communication
{
	using Rennetor.NData;

	public interface IRunAndWaitResponder
	{
		void ResponseAction(CommandAnswer answer);
	}
}
