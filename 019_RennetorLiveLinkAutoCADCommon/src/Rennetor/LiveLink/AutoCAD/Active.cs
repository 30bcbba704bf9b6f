/*
 * Gives the plug-in one static way to reach the AutoCAD document manager and the drawing that has
 * focus, with its editor and database. Each property reads the document manager again on every
 * call, so results follow whichever drawing is active now and nothing is cached. With no open
 * document the chain yields null, an empty name or a read-only flag instead of throwing.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using System.Threading;

namespace Rennetor.LiveLink.AutoCAD
{
    public static class Active
    {
        public static DocumentCollection Documents
        {
            get
            {
                return Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager;
            }
        }

        public static Document ActiveDocument
        {
            get
            {
                if (Documents != null)
                {
                    return Documents.MdiActiveDocument;
                }
                return null;
            }
        }

        public static Editor Editor
        {
            get
            {
                if (ActiveDocument != null)
                {
                    return ActiveDocument.Editor;
                }
                return null;
            }
        }

        public static Database Database
        {
            get
            {
                if (ActiveDocument != null)
                {
                    return ActiveDocument.Database;
                }
                return null;
            }
        }

        /// <summary>
        /// No open document counts as read-only, so a check here also guards writes when nothing is
        /// open.
        /// </summary>
        public static bool IsReadOnlyDocument
        {
            get
            {
                return ((ActiveDocument == null) || ActiveDocument.IsReadOnly);
            }
        }

        public static string DocumentName
        {
            get
            {
                if (ActiveDocument != null)
                {
                    return ActiveDocument.Name;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Only stored here; this class neither sets nor uses it.
        /// </summary>
        public static SynchronizationContext SyncContext { get; set; }

        /// <summary>
        /// Does nothing when there is no document, and so no editor, to write to.
        /// </summary>
        public static void WriteMessage(string message)
        {
            if (Editor != null)
            {
                Editor.WriteMessage(message);
            }
        }

        public static void WriteMessage(string message, params object[] parameters)
        {
            if (Editor != null)
            {
                Editor.WriteMessage(message, parameters);
            }
        }
    }
}
