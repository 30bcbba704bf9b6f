/*
 * Holds settable session flags, the current document name, a synchronization context and
 * per-document states behind ISessionState.
 */
using System.Collections.Generic;
using Interop = Rennetor.LiveLink.AutoCAD.Interfaces;

namespace Rennetor.LiveLink.AutoCAD.Dwg
{
    public class SessionState : Interop.ISessionState
    {
        public System.Threading.SynchronizationContext AutocadSynchronizationContext { get; set; }
        public bool BeginQuit { get; set; }
        public bool IsZeroDocumentState { get; set; }
        public bool IsDocumentCurrent { get; set; }
        public bool IsDocumentActive { get; set; }
        public bool IsQuiescent { get; set; }
        public bool IsRennetorBridgeOpen { get; set; }
        public string CurrentDocumentName { get; set; }
        public List<Interop.IDocumentState> Documents { get; set; }

        public SessionState()
        {
            // Starts empty so callers can add document states at once; the public setter can still
            // replace it or set it to null.
            this.Documents = new List<Interop.IDocumentState>();
        }
    }
}
