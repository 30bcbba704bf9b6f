using System;
using System.Collections.Generic;
using Rennetor.Util;

namespace Rennetor.Command
{


	/// <summary>
	/// An INITIALIZE_SYSTEM_PROPS command </summary>
	public class InitializeSystemPropertiesCommand : BridgeCommand
	{

		/// <summary>
		/// Sends the Java interpreter process a command that is used when initializing the client 
		/// to set the values of parameters internal to the Java process
		/// 
		/// </summary>
		public InitializeSystemPropertiesCommand() : base(CommandType.INITIALIZE_SYSTEM_PROPS)
		{
			// Send system properties for HTML rendering.
			List<string> keysToSend = new List<string>();
			List<string> valuesToSend = new List<string>();
			var excludedSystemPropertyKeys = new HashSet<string>
			{
				"cs.root",
				"cs.recoverydir",
				"cs.singleprocess",
				"cs.tmpdir",
				"cs.apiclient",
				"cs.applicationserver"
			};
			foreach(string key in SystemUtil.GetPropertiesKeys())
			{
				if(key.StartsWith("cs.") && !excludedSystemPropertyKeys.Contains(key))
				{
					keysToSend.Add(key);
					valuesToSend.Add(SystemUtil.GetProperty(key));
				}
			}
			AddParameter("SystemProps", keysToSend.ToArray());
			AddParameter("SystemPropValues", valuesToSend.ToArray());
		}
	}

}
