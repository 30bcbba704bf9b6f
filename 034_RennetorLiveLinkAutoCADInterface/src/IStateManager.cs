/*
 * MEF contract for the object that tracks AutoCAD state for the bridge. It exposes the active
 * document name, document count, shared DataBag, SynchronizationContext and readiness flag, plus
 * events for the external program closing and a document becoming current.
 */
using System;
using System.Threading;
using System.ComponentModel.Composition;

namespace Rennetor.LiveLink.AutoCAD.Interfaces
{
    [InheritedExport(typeof(IStateManager))]
    public interface IStateManager
    {
        string ActiveDocumentName { get; }
        IDataBag DataBag { get; }
        event EventHandler ExternalModelProgramClose;
        event EventHandler DocumentCurrent;
        bool IsReadyForExecution { get; }
        bool StopZeroDocuments { get; set; }
        SynchronizationContext SyncContext { get; }
        uint DocumentCount { get; }
    }
}
