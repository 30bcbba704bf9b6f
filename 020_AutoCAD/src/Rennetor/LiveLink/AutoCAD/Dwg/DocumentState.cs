/*
 * Holds per-document flags and a sync context that the state manager sets, plus properties that
 * read AutoCAD's active document on each access. Document, Editor and IsReadOnly follow whichever
 * document is active when read, not the one named in DocumentName.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Rennetor.LiveLink.AutoCAD.Interfaces;
using System.Threading;

namespace Rennetor.LiveLink.AutoCAD.Dwg
{
    public class DocumentState : IDocumentState
    {
        public string DocumentName { get; set; }

        public bool IsCurrent { get; set; }

        public bool IsActive { get; set; }

        /// <summary>
        /// Computed on every read from MdiActiveDocument, so it changes as the user switches
        /// documents.
        /// </summary>
        public Autodesk.AutoCAD.ApplicationServices.Document Document { get { return Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument; } }

        public Autodesk.AutoCAD.EditorInput.Editor Editor { get { return Document.Editor; } }

        public bool IsReadOnly { get { return Document.IsReadOnly; } }

        public SynchronizationContext Context { get; set; }

        public Autodesk.AutoCAD.ApplicationServices.DocumentCollection DocumentManager { get { return Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager; } }
    }
}
