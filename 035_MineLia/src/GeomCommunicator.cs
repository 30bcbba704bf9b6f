/*
 * Sends geometry and selection commands to the desktop side as named commands with text
 * parameters, turning flags into "true" or "false" and numbers into decimal text. Some calls wait
 * for a reply and return it, others only send. Selection calls catch exceptions, so a failed
 * selection does not reach the caller.
 */
using System;

namespace MineLia {
    public class GeomCommunicator {

        private IDesktopUtils desktopUtils;

        public GeomCommunicator(IDesktopUtils desktopUtils) {
            this.desktopUtils = desktopUtils;
        }

        /// <summary>
        /// Always returns true; the return value does not reflect the result of the command.
        /// </summary>
        public bool TransferGeom(bool triggerTransfer, int rendermode) {
            desktopUtils.RunBridgeCommand("TransferGeom", "TriggerTransfer", GetBool(triggerTransfer), "RenderMode", rendermode.ToString());
            return true;
        }

        public string ConvertFinalizedGeometry(bool exportFinalized) {
            return desktopUtils.RunBridgeCommandAndWait("ConvertFinalizedGeometry", "ExportFinalized", GetBool(exportFinalized));
        }

        public bool RefreshCadParameters() {
            desktopUtils.RunBridgeCommand("RefreshCadParameters");
            return true;
        }

        public string[] GetUnitsInRennetor() {
            string unitsString = desktopUtils.RunBridgeCommandAndWait("GetUnitsInRennetor");
            // The reply is split on semicolons: "m;kg" gives ["m", "kg"], and an empty reply gives
            // one empty string.
            return unitsString.Split(';');
        }

        private string GetBool(bool value) {
            return value ? "true" : "false";
        }

        public void ClearSelection() {
            desktopUtils.RunBridgeCommand("ClearSelection");
        }

        public void SetSelection(string pointEntities, string edgeEntities, string boundaryEntities, string domainEntities, bool doSelect, bool clearFirst) {
            try {
                desktopUtils.RunBridgeCommand("SetSelection", "PointEntities", pointEntities, "EdgeEntities", edgeEntities,
                    "BoundaryEntities", boundaryEntities, "DomainEntities", domainEntities, "DoSelect", GetBool(doSelect), "ClearFirst", GetBool(clearFirst));
            } catch(Exception) {
                /* It happens that parallel calls to SetSelection are made, which leads to a concurrent exception in Solid Edge.
                 */
            }
        }

        /// <summary>
        /// Returns the reply, or the text "nothing" if the command throws.
        /// </summary>
        public string SwSetSelection(string pointEntities, string edgeEntities, string boundaryEntities, string domainEntities) {
            try {
                string answer = desktopUtils.RunBridgeCommandAndWait("SwSetSelection", "PointEntities", pointEntities, "EdgeEntities", edgeEntities,
                                    "BoundaryEntities", boundaryEntities, "DomainEntities", domainEntities);
                return answer;
            } catch (Exception) {
            }
            return "nothing";
        }

    }
}
