using System;
using System.Collections.Generic;
using System.IO;

namespace Rennetor.Command
{
	/// <summary>
	/// Implements a Service Command
	/// Format for commandid integer array is [functionid, subfunctionid]
	/// </summary>
	public class ServiceCommand : BridgeCommand
	{
		public const int START_DOC_SERVER_COMMAND = 10; // Start doc server
		public const int GET_DOC_SERVER_STATUS = 20; // Check current doc server version
		public const int STOP_DOC_SERVER_COMMAND = 30; // Stop doc server
		public const int START_RENNETOR_SERVER_COMMAND = 40; // Start RENNETOR server
		public const int GET_RENNETOR_SERVER_STATUS = 50; // Check current RENNETOR server version
		public const int STOP_RENNETOR_SERVER_COMMAND = 60; // Stop RENNETOR server
		public const int CONNECT_SERVER_COMMAND = 70; // Check server version
		public const int GET_SESSION_INFO = 80; // Get session information
		public const int GET_USER_INFO = 90; // Get user information
		public const int GET_USER_INFO_ALL_USERS = 92; // Get user information
		public const int ADMIN_COMMAND = 100; // Admin server commands
		public const int ADMIN_COMMAND_CREATE = 10; // Create admin command
		public const int ADMIN_COMMAND_UPDATE = 20; // Update admin command
		public const int ADMIN_COMMAND_DELETE = 30; // Delete admin command
		public const int ADMIN_COMMAND_TARGET_USER = 10;
		public const int ADMIN_COMMAND_TARGET_ROLES = 20;
		public const int ADMIN_COMMAND_TARGET_PASSWORD = 30;
		public const int FILE_UPLOAD_COMMAND = 110; // File upload
		/// <summary>
		/// FileStream representing the attachment being sent.
		/// </summary>
		private FileStream fs;
		/// <summary>
		/// Generate and initialize the Service Command
		/// </summary>
		/// <param name="parameters"> The service command parameters </param>
		/// <param name="commandid"> The service who's functionality the client should access </param>
		public ServiceCommand(Dictionary<string, object> parameters, int[] commandid) : base(BridgeCommand.CommandType.SERVICE)
		{
			AddParameter("operationid", commandid[0]); // The functionality level
			// Create a temporary list to iterate over, this is so we don't get an exception when removing items from the parameters array.
			List<string> stringEntries = new List<string>();
			List<string> arrayEntries = new List<string>();
			List<string> charsEntries = new List<string>();

			switch(commandid[0])
			{
				case START_DOC_SERVER_COMMAND:
				case GET_DOC_SERVER_STATUS:
				case STOP_DOC_SERVER_COMMAND:
					stringEntries.Add("version");
					break;
				case START_RENNETOR_SERVER_COMMAND:
					stringEntries.Add("version");
					stringEntries.Add("description");
					stringEntries.Add("applicationid");
					stringEntries.Add("username");
					break;
				case GET_RENNETOR_SERVER_STATUS:
					stringEntries.Add("uri");
					break;
				case STOP_RENNETOR_SERVER_COMMAND:
					stringEntries.Add("uri");
					stringEntries.Add("version");
					break;
				case CONNECT_SERVER_COMMAND:
					stringEntries.Add("uri");
					break;
				case GET_SESSION_INFO:
					break;
					// End server control commands
				case GET_USER_INFO:
					stringEntries.Add("user");
					break;
				case GET_USER_INFO_ALL_USERS:
					break;
				case ADMIN_COMMAND:
					stringEntries.Add("user");
					AddParameter("subcommandid", commandid[1]); // The admin service command parameters
					AddParameter("commandtarget", commandid[2]);
					switch(commandid[1])
					{
						case ADMIN_COMMAND_CREATE:
							switch(commandid[2])
							{
								case ADMIN_COMMAND_TARGET_USER:
									charsEntries.Add("password");
									break;
							}
							break;
						case ADMIN_COMMAND_UPDATE:
							switch(commandid[2])
							{
								case ADMIN_COMMAND_TARGET_USER:
									charsEntries.Add("password");
									break;
								case ADMIN_COMMAND_TARGET_ROLES:
									arrayEntries.Add("roles");
									break;
								case ADMIN_COMMAND_TARGET_PASSWORD:
									charsEntries.Add("password");
									break;
							}
							break;
						case ADMIN_COMMAND_DELETE:
							switch(commandid[2])
							{
								case ADMIN_COMMAND_TARGET_USER:
									break;
								case ADMIN_COMMAND_TARGET_ROLES:
									arrayEntries.Add("roles");
									break;
							}
							break;
					}
					break;
				case FILE_UPLOAD_COMMAND:
					stringEntries.Add("name");
					stringEntries.Add("path");
					stringEntries.Add("user");
					arrayEntries.Add("sharewith");
					fs = (FileStream) parameters["filestream"];
					parameters.Remove("filestream");
					AddAttachment("filestream");
					break;
			}
			foreach(string key in stringEntries)
			{
				if(parameters[key] is string)
				{
					AddParameter(key, (string) parameters[key]);
					parameters.Remove(key);
				}
			}
			foreach(string key in arrayEntries)
			{
				if(parameters[key] is string[])
				{
					AddParameter(key, (string[]) parameters[key]);
					parameters.Remove(key);
				}
			}
			foreach(string key in charsEntries)
			{
				if(parameters[key] is char[])
				{
					AddParameter(key, new string((char[]) parameters[key]));
					parameters.Remove(key);
				}
			}
		}

		/// <summary>
		/// Takes and returns a block for network transfer from an FS for API upload calls.
		/// </summary>
		/// <param name="tag"> the tag of the FS.
		/// </param>
		/// <param name="blockSize"> the current blockSize setting. </param>
		/// <returns> an array of bytes which is the desired block of the FS. </returns>
		public override byte[] GetAttachmentBlock(string tag, int blockSize)
		{
			if("filestream".Equals(tag))
			{
				long remaining = fs.Length - fs.Position;
				int nRead = remaining > blockSize ? blockSize : (int) remaining;
				byte[] block = new byte[nRead];
				fs.Read(block, 0, nRead);
				return block;
			}
			return new byte[0];
		}
	}
}
