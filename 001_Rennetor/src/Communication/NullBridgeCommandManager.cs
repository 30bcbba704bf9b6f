/*
 * Implements the bridge interface with no effect. Commands are dropped, RunAndWait returns null,
 * and the server always reads as unlocked.
 */
using Rennetor.Command;
using Rennetor.Logging;
using Rennetor.NData;

namespace Rennetor.Communication
{
	/// <summary>
	/// Bridge command manager that does nothing.
	/// </summary>
	public class NullBridgeCommandManager : IBridgeCommandManager
	{
        public string SessionToken { get; private set; }
        public string Host { get; set; }
        public string Port { get; set; }
        public string Username { get; set; }
        public string PasswordHash { get; set; }

        public bool IsNull()
		{
			return true;
		}

        public bool SingleProcess { get { return true; } }

		public void Run(BridgeCommand command)
        {}
		/// <summary>
		/// Returns null because no answer is ever produced.
		/// </summary>
		public CommandAnswer RunAndWait(BridgeCommand command)
		{
            return null;
        }
        public void RunAndWait(BridgeCommand command, IRunAndWaitResponder responder)
        {}

        public bool IsServerLocked()
		{
			return false;
		}

  		public void CloseConnection()
        {}

        public void Close()
		{}
	}
}
