/*
 * Windows Forms host of the progress log: an ElementHost filling the control that shows a
 * WPFLogControl, with its scroll-lock and clear buttons set up from the icons folder. Lines
 * appended here are handed to the WPF control, which adds them on its own dispatcher.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using Rennetor.FendaTix.AddIn.WPF;

namespace Rennetor.FendaTix.AddIn.UserControls
{
    public class LogControl : UserControl
    {
        private readonly ElementHost m_elementHost;
        private readonly WPFLogControl m_wpfLogControl;

        public LogControl(Dictionary<string, string> localizationDictionary, DirectoryInfo iconsFolder)
            : this(new WPFLogControl(localizationDictionary), iconsFolder)
        {
        }

        public LogControl(DirectoryInfo iconsFolder)
            : this(new WPFLogControl(), iconsFolder)
        {
        }

        private LogControl(WPFLogControl wpfLogControl, DirectoryInfo iconsFolder)
        {
            m_wpfLogControl = wpfLogControl;
            m_wpfLogControl.SetupButtons(iconsFolder);

            m_elementHost = new ElementHost { Dock = DockStyle.Fill, Child = m_wpfLogControl };
            Controls.Add(m_elementHost);
        }

        public void AppendLine(string line)
        {
            m_wpfLogControl.HandleLineAppending(line + Environment.NewLine);
        }
    }
}
