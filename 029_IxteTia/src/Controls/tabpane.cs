/*
 * TabControl with three flags that other code sets and reads; it has no behaviour of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace IxteTia.Controls
{
	public class TabPane : TabControl
	{
		public bool SemiBlocked { get; set; }
		public bool ResetSemiBlocked { get; set; }
		public bool ProcessingChangeFromServer { get; set; }
	}
}
