namespace Rennetor.Communication
{
	/// <summary>
	/// The kind of client that connects to the server. The name is sent to the server when
	/// the connection is initialized.
	/// </summary>
	public enum ClientType
	{
		DESKTOP,
		SERVICECLIENT,
		CLIENTTYPE_CAD,
		CLIENTTYPE_SINGLEPROCESS,
		CLIENTTYPE_MULTIPROCESS,
		RENNETOR_CLIENT_CAD_MAIN,
		RENNETOR_CLIENT_DESKTOP,
		Client
	}
}
