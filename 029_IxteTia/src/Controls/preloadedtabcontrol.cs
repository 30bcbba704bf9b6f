/*
 * Shows every tab once, while the control is invisible, so that each tab's content gets laid out.
 * PreloadTabs hides the control and selects the tab after the current one. Each TabLoaded waits
 * for one LayoutUpdated and then selects the next tab. When the next index wraps back to the
 * original tab, onAllLoaded restores the selection and opacity and raises PreLoaded. Every
 * selection change is made with the WidgetPath in Tag muted. preloadFinalize does the same restore
 * after one second if the control is still hidden.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Threading.Tasks;

namespace IxteTia.Controls
{
    internal class PreloadedTabControl: TabPane
    {
        public delegate void PreLoadedTabs(PreloadedTabControl tabControl);
        public event PreLoadedTabs PreLoaded;
        public bool IsPreloaded { get; private set; }

        public void PreloadTabs()
        {
            // With zero or one tab, nothing happens and IsPreloaded stays false.
            if(Items.Count > 1 )
            {
                int selected = SelectedIndex;
                Opacity = 0;
                Action onAllLoaded = () =>
                {
                    var parent = (WidgetPath)Tag;
                    parent.IsMute = true;
                    try
                    {
                        SelectedIndex = selected;
                    }
                    finally { parent.IsMute = false; }
                    Opacity = 1;
                    IsPreloaded = true;
                    if (PreLoaded != null)
                        PreLoaded(this);
					return;
				};
                // For example, with 4 tabs and tab 2 selected, loading visits 3, 0 and 1. After
                // tab 1, the next index is 2, which equals the selection, so onAllLoaded runs.
                int initialTab = (selected + 1) % Items.Count;
				PreloadTab(this, (TabItem)Items[initialTab], selected,onAllLoaded);
                // This call is not awaited. It acts only if Opacity is still 0 after the delay, so
                // it does nothing once the chain has finished.
                preloadFinalize(selected);
            }
        }

		async Task<bool> preloadFinalize(int selected)
		{
			await Task.Delay(1000);
            if (Opacity == 0)
            {
                var parent = (WidgetPath)Tag;
                parent.IsMute = true;
                try
                {
                    SelectedIndex = selected;
                }
                finally { parent.IsMute = false; }
                Opacity = 1;
                IsPreloaded = true;
                if (PreLoaded != null)
                    PreLoaded(this);
            }
			return true;
		}
        internal static void PreloadTab(TabPane tabPane, TabItem tab, int initiallySelected, Action onAllLoaded)
        {
			// Tag must hold a WidgetPath here, because the cast fails otherwise.
			TabLoaded _tabLoaded = new TabLoaded(tabPane, initiallySelected, tabPane.Items.IndexOf(tab), onAllLoaded); // to wait for the layout update of the current tab.
            // The handler is subscribed before the selection changes so that it catches the layout
            // pass that the change causes.
            tabPane.LayoutUpdated += _tabLoaded.tab_LayoutUpdated;

			var parent = (WidgetPath)tabPane.Tag;
			parent.IsMute = true;
            try
            {
                tabPane.SelectedItem = tab;
            }
            finally { parent.IsMute = false; }
        }


    }

    internal class TabLoaded
    {
        private TabPane tabPane;
		private int initiallySelected;
		private int tabIndex;
		private Action onAllLoaded;

		internal TabLoaded(TabPane tabPane, int initiallySelected, int tabIndex, Action onAllLoaded)
        {
			this.tabPane = tabPane;
			this.initiallySelected = initiallySelected;
			this.tabIndex = tabIndex;
			this.onAllLoaded = onAllLoaded;  // to unmute when finished
		}

		internal void tab_LayoutUpdated(object sender, EventArgs e)
        {
            // Unsubscribing first means each TabLoaded handles exactly one layout pass before
            // handing on to the next tab.
            tabPane.LayoutUpdated -= tab_LayoutUpdated;
            if (tabPane is PreloadedTabControl && tabPane.Opacity != 0)
                return;
            int nextTab = (tabIndex + 1) % tabPane.Items.Count;
            if (nextTab == initiallySelected || (initiallySelected < 0 && nextTab == 0))
            {
                onAllLoaded();  // unmute!
            }
            else
                PreloadedTabControl.PreloadTab(tabPane, (TabItem)tabPane.Items[nextTab], initiallySelected, onAllLoaded);
        }
    }

}
