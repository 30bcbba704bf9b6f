/*
 * Per-drawing state: the AutoCAD Document, its Editor and the DocumentCollection that holds it. It
 * also carries a SynchronizationContext and flags for active, current and read-only status.
 */
using System.Threading;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;

namespace Rennetor.LiveLink.AutoCAD.Interfaces
{
    public interface IDocumentState
    {
        SynchronizationContext Context { get; set; }
        Document Document { get; }
        DocumentCollection DocumentManager { get; }
        string DocumentName { get; set; }
        Editor Editor { get; }
        bool IsActive { get; set; }
        bool IsCurrent { get; set; }
        bool IsReadOnly { get; }
    }
}
