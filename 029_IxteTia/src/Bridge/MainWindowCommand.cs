/*
 * Base for commands tied to one main window. It adds the desktop tag to every command and stops
 * sending once the main view has closed. It can also attach clipboard text, but only when that
 * text looks like model XML that can be copied and pasted.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Threading;

using Rennetor.Command;

namespace IxteTia.Bridge
{
    public abstract class MainWindowCommand : BridgeCommand
    {
        private MainWindow mainWindow;

        public MainWindowCommand(MainWindow mainWindow, CommandType type) : 
                base(type)
        {
            // The desktop tag is the first parameter of every subclass command.
            AddParameter("DesktopTag", mainWindow.Tag);
            this.mainWindow = mainWindow;
        }

        /// <summary>
        /// The base check runs first; a command for a closed main view is never sent.
        /// </summary>
        public override bool CommandIsSendable(bool disposeCommandSent)
        {
            if (! base.CommandIsSendable(disposeCommandSent))
            {
                return false;
            }
            return ! this.mainWindow.MainView.IsClosed();
        }

        /// <summary>
        /// Matches the body of an xmi:XMI element that carries a version attribute.
        /// </summary>
        private static Regex pasteEmfXmiPattern = 
            new Regex("xmi:XMI xmi:version=\"[\\d\\.]+\"[^>]*>\\s*");
        /// <summary>
        /// Matches a model element, named by a dotted package prefix, "-v" and a version number, a
        /// colon and a name, that carries its own xmi:version.
        /// </summary>
        private static Regex firstPasteEmfElementPattern =
            new Regex("com\\.rennetor\\.mph(\\.\\w+)*-v\\d+:\\w+ xmi:version=\"[\\d\\.]+\"[^>]*>\\s*");
        /// <summary>
        /// Same element form without requiring a version; accepted only inside an xmi:XMI element.
        /// </summary>
        private static Regex firstPasteEmfXmiElementPattern =
            new Regex("com\\.rennetor\\.mph(\\.\\w+)*-v\\d+:\\w+ [^>]*>\\s*");

        /// <summary>
        /// Any clipboard failure is swallowed, so the command is just sent without ClipBoardText.
        /// </summary>
        protected void AddClipBoardText()
        {
            try
            {
                string text = Clipboard.GetText();

                // Need to verify the format here
                if (isCopyPasteXML(text))
                {
                    AddParameter("ClipBoardText", text);
                }
            }
            catch (Exception)
            {
                // empty implementation, ignore
            }
        }

        /// <summary>
        /// Walks the elements after the XML header. It returns true for a versioned model element,
        /// or for an xmi:XMI element followed by a model element. Any other element stops the walk
        /// with false.
        /// </summary>
        private bool isCopyPasteXML(string text)
        {
            if (text == null)
                return false;

            if (!text.StartsWith(XML_HEADER))
                return false;

            // Searching from index 1 skips the leading '<' of the header, so the first element
            // examined is the second one.
            int begin = 1;
            int end = text.IndexOf(XML_ELEMENT_START, begin);
            bool pasteEmfXmi = false;

            while (end >= 0)
            {
                begin = end + 1;
                end = text.IndexOf(XML_ELEMENT_START, begin);

                // The element text runs from after its '<' up to the next '<', or to the end of
                // the text; the '<' characters themselves are left out.
                string element = text.Substring(begin, (end < 0 ? text.Length : end) - begin); // exclude the enclosing '<' characters

                if (element.StartsWith(XML_PREFIX))
                {
                    continue; // skip the <?xml ... header
                }

                if (pasteEmfXmiPattern.IsMatch(element))
                {
                    pasteEmfXmi = true;
                }
                else if (pasteEmfXmi && firstPasteEmfXmiElementPattern.IsMatch(element))
                {
                    // (com.rennetor.mph...-v...:) element inside an xmi:XMI element
                    return true;
                }
                else if (firstPasteEmfElementPattern.IsMatch(element))
                {
                    // (com.rennetor.mph...-v...:) element xmi:version=...
                    return true;
                }
                else
                {
                    break;
                }
            }

            return false;
        }
        const string XML_HEADER = "<?xml ";
        const string XML_PREFIX = "?";
        const char XML_ELEMENT_START = '<';
    }
}
