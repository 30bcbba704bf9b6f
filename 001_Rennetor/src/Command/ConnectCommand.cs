using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using Rennetor.CommunicationUtil;

namespace Rennetor.Command
{

	/// <summary>
	/// Implements Command the CONNECT commandName, which fires off the client initialization routine
	/// </summary>
	public class ConnectCommand : BridgeCommand
	{
	    public delegate void AfterServerBusyHookDelegate();

	    public AfterServerBusyHookDelegate AfterServerBusyHookRunnable { get; set; }

		/// <summary>
		/// Instantiates Connectcommand </summary>
		public ConnectCommand() : base(CommandType.CONNECT)
		{
			string ipv4 = "unknown";
			try
			{
				IPHostEntry host = Dns.GetHostEntry(Dns.GetHostName());
				foreach(IPAddress ip in host.AddressList)
				{
					if(ip.AddressFamily == AddressFamily.InterNetwork)
					{
					  ipv4 = ip.ToString(); // Get the first suitable address from this list.
					  break;
					}
				}
			}
			catch (Exception)
			{
			}
			// This list provides a list of non-loopback IPv4 addresses.
			List<string> IPAddressList = new List<string>();
			try
			{

				foreach(var f in NetworkInterface.GetAllNetworkInterfaces())
				{
					IPInterfaceProperties props = f.GetIPProperties();
					foreach(UnicastIPAddressInformation addr in props.UnicastAddresses)
					{
						if(addr.Address.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(addr.Address) && !isLinkLocal(addr.Address) && !isMulticast(addr.Address)) // Microsoft bug that lists addresses which are IsLoopback() as false
						{
							IPAddressList.Add(addr.Address.ToString());
						}
					}
				}
			}
			catch(NetworkInformationException)
			{
				// Networking information cannot be gathered if there is some type of issue with
				// incompatible Winsock versions, so in that case we will add our "unknown" string
				// and move on.
				IPAddressList.Clear(); // Make sure not to set the parameter if we throw an exception...
				IPAddressList.Add("unknown");
			}
			AddParameter("IPv4Addresses", IPAddressList.ToArray());
			AddParameter("HostName", Dns.GetHostName());
			AddParameter("IPv4", ipv4);
			AddParameter("ClientRoot", Rennetor.Util.SystemUtil.GetCsRoot()); // Used in the CommunicationSystemsAgent for FwConfig.
			AddParameter("SettingsDir", Rennetor.Util.SystemUtil.getSettingsDirName());
			AddParameter("Version", Rennetor.Util.Version.GetFullName());
			AddParameter("ClientUserAccount", Rennetor.Util.SystemUtil.GetUserName()); // The client user account to determine if it is an admin for attach file functionality comparison with superadmins list
			LibraryManager.ResetRefreshModelInfoMapFile();
		}

		private bool isLinkLocal(IPAddress address)
		{
			byte[] addressBytes = address.GetAddressBytes();

			return ( (addressBytes[0] == 169) && (addressBytes[1] == 254) && (addressBytes[2] > 0) && (addressBytes[2] < 255));
		}

		private bool isMulticast(IPAddress address)
		{
			byte[] addressBytes = address.GetAddressBytes();

			return (((addressBytes[0] >= 224) && (addressBytes[0] <= 239)));

		}

		public override void AfterServerBusyHook()
		{
			AfterServerBusyHookRunnable?.Invoke();
		}
	}


}
