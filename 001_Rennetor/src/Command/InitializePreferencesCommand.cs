using System.Collections.Generic;
using Rennetor.Util;
using System.Linq;

namespace Rennetor.Command
{
	/// <summary>
	/// Commands added to the server as part of the client initialization process
	/// </summary>
	public class InitializePreferencesCommand : BridgeCommand
	{

		/// <summary>
		/// Add client preferences and instpreferences to the initialization command </summary>
		public InitializePreferencesCommand() : base(CommandType.INITIALIZE_PREFS)
		{
			LightweightPreferences lightweightPreferencesRef = new LightweightPreferences();
			AddParameter("Prefs", lightweightPreferencesRef.Contents.ToArray());
			AddParameter("InstPrefs", lightweightPreferencesRef.InstContents.ToArray());

			List<string> prefChangeProps = new List<string>();
			List<string> prefChangeValues = new List<string>();

			// if there is no temporary directory given, use the system one
			if(!lightweightPreferencesRef.NameToValue.ContainsKey("tempfiles.tempfiles.tmpdir"))
			{
			  prefChangeProps.Add("tempfiles.tempfiles.tmpdir");
				// Determine the default temporary directory.
			  prefChangeValues.Add(SystemUtil.GetSystemTempDir());
			}

			AddParameter("PrefChangeProps", prefChangeProps.ToArray());
			AddParameter("PrefChangeValues", prefChangeValues.ToArray());
		}
	}

}
