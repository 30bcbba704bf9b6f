using MineLia.Data;
using Rennetor.NData;

namespace IxteTia
{
	/// <summary>
	///  A class for converting from the NData representation to external classes.
	/// </summary>
	class NDataToExternalDataConverter
	{
		/// <summary>
		/// Converts an NData.NStatusBar instance to
		/// a StatusBarData of an external project.
		/// </summary>
		public static StatusBarData ToData(NStatusBar nStatusBar)
		{
			return new StatusBarData
			{
				ShowConnection = nStatusBar.ShowConnection,
				ShowMemory = nStatusBar.ShowMemory,
				ShowProgress = nStatusBar.ShowProgress,
				ShowProgressViewButton = nStatusBar.ShowProgressViewButton,
				ServerMemory = nStatusBar.ServerMemory,
				ServerMemoryTooltip = nStatusBar.ServerMemoryTooltip,
				UpdateClientMemory = nStatusBar.UpdateClientMemory,
				ClientString = nStatusBar.ClientString,
				ServerString = nStatusBar.ServerString,
			};
		}
	}
}
