/*
 * Session-wide state across open drawings: the AutoCAD SynchronizationContext, the list of
 * per-document states and the current document name. It also holds flags for quitting, bridge
 * open, active, current, quiescent and zero-document conditions.
 */
using System.Collections.Generic;
using System.Threading;

namespace Rennetor.LiveLink.AutoCAD.Interfaces
{
    public interface ISessionState
    {
        SynchronizationContext AutocadSynchronizationContext { get; set; }
        bool BeginQuit { get; set; }
        string CurrentDocumentName { get; set; }
        List<IDocumentState> Documents { get; set; }
        bool IsRennetorBridgeOpen { get; set; }
        bool IsDocumentActive { get; set; }
        bool IsDocumentCurrent { get; set; }
        bool IsQuiescent { get; set; }
        bool IsZeroDocumentState { get; set; }
    }
}
