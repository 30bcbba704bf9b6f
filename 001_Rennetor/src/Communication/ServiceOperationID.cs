namespace Rennetor.Communication
{
	/// <summary>
	/// Operation ids of service answers that update the session information.
	/// They are the ids of the service commands, see ServiceCommand.
	/// </summary>
	public class ServiceOperationID
	{
		public const int GETSERVERLIST_OPID = 40; // A new server was started, its uri is added to the server list
		public const int SETSERVER_OPID = 70; // Connected to a server
		public const int GETSESSION_INFO_OPID = 80; // Session information
		public const int UPLOAD_FILE_OPID = 110; // File upload
	}
}
