using Rennetor.Command;
using Rennetor.Communication;

namespace VelteLix.Engine
{
	/// <summary>
	///   A implementation of the interface IClientBlocker.</summary>
	///
	/// <seealso cref="Rennetor.Communication.IClientBlocker" />
	internal class APIClientBlocker : IClientBlocker
	{
		public void Block(BridgeCommand command, bool block)
		{
			// do nothing
		}
	}
}
