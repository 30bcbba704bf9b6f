/*
 * Hosts desktop views in a dockable window: one tab page per view id. GetControl gives the page a
 * view is embedded into (made on first use), SetTitle and SetIcon set the page's text and image
 * (the image is read from the icons folder by name), and ShowView selects the page.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Rennetor.InventorOneWindowAddIn
{
    internal class ViewsHostControl : UserControl
    {
        private readonly TabControl m_tabControl = new TabControl { Dock = DockStyle.Fill, ShowToolTips = true };

        public ViewsHostControl()
        {
            m_tabControl.ImageList = new ImageList();
            Controls.Add(m_tabControl);
        }

        protected TabControl ViewsTabControl
        {
            get { return m_tabControl; }
        }

        public Control GetControl(string viewId)
        {
            if (!m_tabControl.TabPages.ContainsKey(viewId))
            {
                m_tabControl.TabPages.Add(viewId, viewId);
            }
            return m_tabControl.TabPages[viewId];
        }

        public void SetTitle(string viewId, string title)
        {
            if (m_tabControl.TabPages.ContainsKey(viewId))
            {
                m_tabControl.TabPages[viewId].Text = title;
                m_tabControl.TabPages[viewId].ToolTipText = title;
            }
        }

        public void SetIcon(string viewId, string icon)
        {
            if (!m_tabControl.TabPages.ContainsKey(viewId))
            {
                return;
            }
            if (!m_tabControl.ImageList.Images.ContainsKey(icon))
            {
                string imagePath = ResourceHandler.GetImagePath(icon);
                if (imagePath == null)
                {
                    return;
                }
                m_tabControl.ImageList.Images.Add(icon, Image.FromFile(imagePath));
            }
            m_tabControl.TabPages[viewId].ImageKey = icon;
        }

        public void ShowView(string viewId)
        {
            if (m_tabControl.TabPages.ContainsKey(viewId))
            {
                m_tabControl.SelectedTab = m_tabControl.TabPages[viewId];
            }
        }
    }

    /// <summary>
    /// The model builder's window: the model tree view of the desktop.
    /// </summary>
    internal class ModelBuilderControl : ViewsHostControl
    {
    }

    /// <summary>
    /// The settings window: settings, new-model, open-file, add-study and properties views as tabs.
    /// </summary>
    internal class SettingsWindowsControl : ViewsHostControl
    {
        public TabControl TabControl
        {
            get { return ViewsTabControl; }
        }
    }
}
