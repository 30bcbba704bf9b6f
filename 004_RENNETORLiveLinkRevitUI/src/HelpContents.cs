/*
 * Opens help pages through the shell. Each method prefers a local HTML file under the
 * documentation folder of RennetorPaths, and it falls back to a fixed web address when
 * RennetorPaths is unset or that file does not exist.
 */
using System.IO;
using RENNETOR.LiveLink.Revit.Interfaces;

namespace RENNETOR.LiveLink.Revit.UI
{
    public class HelpContents
    {
        /// <summary>
        /// Static and settable; while it is null both methods go straight to the web address.
        /// </summary>
        public static IRennetorPaths RennetorPaths { get; set; }

        /// <summary>
        /// Open RENNETOR help index .
        /// </summary>
        public static void OpenHelpIndex()
        {
            var helpPath = "http://www.vendor.example/";
            if (RennetorPaths != null)
            {
                var helpFile = new FileInfo(Path.Combine(RennetorPaths.DocFolder, @"html\index.htm"));
                if (helpFile.Exists)
                {
                    helpPath = helpFile.FullName;
                }
            }
            // Process.Start hands the file path or address to the shell, which opens it with its
            // associated program.
            System.Diagnostics.Process.Start(helpPath);
        }

        /// <summary>
        /// Open RENNETOR help desk.
        /// </summary>
        public static void OpenHelpDesk()
        {
            var helpPath = "http://www.vendor.example/";
            if (RennetorPaths != null)
            {
                var helpFile = new FileInfo(Path.Combine(RennetorPaths.DocFolder, @"html\rennetor\helpdesk.htm"));
                if (helpFile.Exists)
                {
                    helpPath = helpFile.FullName;
                }
            }
            System.Diagnostics.Process.Start(helpPath);
        }
    }
}
