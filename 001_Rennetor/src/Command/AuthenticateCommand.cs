using System;
using System.Security.Cryptography;
using System.Text;
namespace Rennetor.Command
{
	/// <summary>
	/// Command for sending user credentials to the server.
	/// </summary>
	public class AuthenticateCommand : BridgeCommand
	{
	    public ConnectCommand.AfterServerBusyHookDelegate AfterServerBusyHookRunnable { get; set; }

		public AuthenticateCommand(string username, string passwordHash, string sessionToken) : base(CommandType.AUTHENTICATE)
		{
			// given the passwordHash and a session token generate a response hash 
			HashAlgorithm sha = MD5.Create();
			byte[] tokenBytes = sha.ComputeHash(Encoding.ASCII.GetBytes(sessionToken + passwordHash));
			string tokenb64 = Convert.ToBase64String(tokenBytes);

			// add the username and response hash to the connection
			AddParameter("Username", username);
			AddParameter("Hash", tokenb64);
		}

		public override void AfterServerBusyHook()
		{
			AfterServerBusyHookRunnable?.Invoke();
		}
	}

}
