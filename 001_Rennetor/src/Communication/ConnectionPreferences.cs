/*
 * Holds connection settings read from a lightweight preferences source. Each name-value pair is
 * compared with the property names below, and pairs that match none are ignored. If a name appears
 * more than once, the later pair overwrites the earlier one. Entries that are missing leave
 * HostName and the port strings null and Encryption false.
 */
using System;
using System.Collections.Generic;

using Rennetor.Communication.Util;
using Rennetor.Util;

namespace Rennetor.Communication
{
	/// <summary>
	/// Stores connection preferences, such as the host adrerss and port number
	/// </summary>
	public class ConnectionPreferences
	{
		public string HostName { get; private set; }
		public int PortType { get; private set; }
		public string EncryptedPort { get; private set; }
		public string UnEncryptedPort { get; private set; }
		public bool Encryption { get; private set; }
		
		public const string DefaultHost = "localhost";
		public const string DefaultUnencryptedPort = "2036";
		public const string DefaultEncryptedPort = "2037";

		public const string ServerPrefProperty = "clientserver.connect.server";
		public const string PortTypePrefProperty = "clientserver.connect.porttype";
		public const string EncryptedPortPrefProperty = "clientserver.connect.encryptedport";
		public const string UnencryptedPortPrefProperty = "clientserver.connect.unencryptedport";
		public const string EncrPrefProperty = "clientserver.connect.encryption";

		private ConnectionPreferences()
		{
			// A negative value means no preferred port type; readPrefsFile replaces it only with a
			// parsed value of 0 or more.
			PortType = -1; // no preferred port type specified
		}
		
		public static ConnectionPreferences GetConnectionPreferences()
		{
		    ConnectionPreferences prefs = new ConnectionPreferences();
			prefs.readPrefsFile();
			return prefs;
		}

		private void readPrefsFile()
		{
			LightweightPreferences reader = new LightweightPreferences();
		    foreach (KeyValuePair<String, String> pair in reader.NameToValue) {
		        String name = pair.Key;
		        String value = pair.Value;
		        if (name == ServerPrefProperty) {
		        	HostName = value;
		        }
		        int parsedValue;
		        if (name == PortTypePrefProperty)
		        {
		        	// Text that is not a number, or a negative number, leaves the previous
		        	// PortType in place.
		        	if (int.TryParse(value, out parsedValue) && parsedValue >= 0)
		        	{
		        		PortType = parsedValue;
		        	}
		        }
		        if (name == EncryptedPortPrefProperty) {
		        	EncryptedPort = value;
		        }
		        if (name == UnencryptedPortPrefProperty) {
		        	UnEncryptedPort = value;
		        }
		        if (name == EncrPrefProperty) {
		        	// Only the exact text "on" turns encryption on; "On" or "true" leave it off.
		        	Encryption = value == "on";
		        }
		    }
		}
	}
}
