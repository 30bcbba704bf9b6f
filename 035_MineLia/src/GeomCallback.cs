/*
 * Answers geometry requests from the server through optional handler delegates and sends each
 * result back through IDesktopUtils. The server gets an answer even when no handler is set, using
 * a default value, so a call is never left without a reply.
 */
using System;

namespace MineLia {
    public class GeomCallback {

        private IDesktopUtils desktopUtils;

        public Func<long, bool> IsGeomPresentInHostCallback { get; set; }

        public Action<int[][]> StoreRealToVirtualMapCallback { get; set; }

        public Action<string, long> TransferGeometryToCadCallback { get; set; }

        public GeomCallback(IDesktopUtils desktopUtils) {
            this.desktopUtils = desktopUtils;
        }

        /// <summary>
        /// This method is only called from RENNETOR Server
        /// </summary>
        public void IsGeomPresentInHost(long realGeomId, int[][] realToVirtualMap) {
            bool geomPresent = true;
            if (StoreRealToVirtualMapCallback != null) {
                StoreRealToVirtualMapCallback(realToVirtualMap);
            }
            if(IsGeomPresentInHostCallback != null) {
                geomPresent = IsGeomPresentInHostCallback(realGeomId);
            }
            desktopUtils.SendAnswerToServer("IsGeomPresentInHost", geomPresent ? "true" : "false");
        }

        /// <summary>
        /// The answer is an empty string and is sent after the handler returns, which tells the
        /// server the transfer handler has finished.
        /// </summary>
        public void TransferGeometryToCad(string fileNameOnClient, long realGeomId) {
            if(TransferGeometryToCadCallback != null) {
                TransferGeometryToCadCallback(fileNameOnClient, realGeomId);
            }
            desktopUtils.SendAnswerToServer("TransferGeometryToCad", "");
        }

    }
}
