/*
 * Contracts for a command manager that sends bridge commands to a server set by host, port and
 * credentials, and for an error sink.
 */
namespace Rennetor.Communication
{
	using System;
	using Rennetor.Command;
	using Rennetor.NData;

	public interface IBridgeCommandManager
	{
		bool IsNull();
		string SessionToken { get; }

		string Host { get; set; }
		string Port { get; set; }
		string Username { get; set; }
		string PasswordHash { get; set; }

		bool SingleProcess { get; }

		void Run(BridgeCommand command);

		CommandAnswer RunAndWait(BridgeCommand command);
		/// <summary>
		/// Unlike the overload above, returns nothing and takes a responder whose ResponseAction
		/// accepts a CommandAnswer.
		/// </summary>
		void RunAndWait(BridgeCommand command, IRunAndWaitResponder responder);

		bool IsServerLocked();
		void CloseConnection();
		void Close();

	}

	public interface ICommunicationErrorHandler
	{
		void HandleLicenseExpired(string url);
		void HandleException(Exception ex);
	}
}
