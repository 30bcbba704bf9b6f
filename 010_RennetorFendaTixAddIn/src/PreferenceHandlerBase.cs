using System.Windows;

namespace Rennetor.FendaTix.AddIn
{
    /// <summary>
    /// Definition of basic function to handle preferences
    /// </summary>    
	public class PreferenceHandlerBase
	{
		public static void SetPreference(string preferenceName, string preferenceType, string preferenceValue)
		{
			CsCommands.SetPreference(preferenceName, preferenceValue);
		}
	}
}
